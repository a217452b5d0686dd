/*
 * Outputs the team of the entity found on the graph's blackboard. The team is read again on every
 * pull, so it reflects changes.
 */
using ParadoxNotion.Design;

namespace FlowCanvas.Nodes
{
    [Name("Get Entity Team")]
    [Category("Custom/Actions")]
    public class GetEntityTeamNode : FlowControlNode
    {
        protected override void RegisterPorts()
        {
            this.AddValueOutput<TeamID>("Team", GetEntityTeam);
        }

        private TeamID GetEntityTeam()
        {
            Entity entity = graphBlackboard.GetEntity();

            return entity.TeamId;
        }
    }
}
