/*
 * Stores one Team per TeamID, created on first request, and files each entity under its current
 * TeamId.
 */
using System.Collections.Generic;

/// <summary>
/// Keeps each entity in the team of its TeamId while it lives.
/// </summary>
public class TeamManager : ManagerBase
{
    private Dictionary<TeamID, Team> teams = new Dictionary<TeamID, Team>();

    public TeamManager() { }

    public Team GetTeam(TeamID teamId)
    {
        Team team;
        // GetTeam never returns null; a missing team is created and kept.
        if (!teams.TryGetValue(teamId, out team))
        {
            team = new Team();
            teams.Add(teamId, team);
        }
        return team;
    }

    public void AddToTeam(Entity entity)
    {
        List<Entity> list = GetTeam(entity.TeamId).EntityList;
        // An entity already listed is skipped, so it appears at most once in a team.
        if (!list.Contains(entity))
        {
            list.Add(entity);
        }
    }

    public void RemoveFromTeam(Entity entity)
    {
        // Removes the entity from the team of its current TeamId, so call this before changing
        // TeamId, as Utils.SwitchToTeam does.
        GetTeam(entity.TeamId).EntityList.Remove(entity);
    }

    public override void Destroy()
    {
        teams.Clear();
    }
}
