using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads the touch screen every frame: a tap during gameplay selects the nearest entity close to
/// the tapped ground point (EntitySelected), or else taps the ground (GroundTapped with the point);
/// the Cancel button sends ButtonUnityInputCancelPressed, paused or not.
/// </summary>
public class InputManager : ManagerBase
{
    private const float PICK_DISTANCE = 2f;

    public InputManager() { }

    public override void DoUpdate(float dt)
    {
        if (Input.GetButtonDown("Cancel"))
        {
            Context.Me.EventManager.SendEvent(EventId.ButtonUnityInputCancelPressed);
        }

        if (Input.GetMouseButtonDown(0) && Context.Me.IsGameplayActive())
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            float enter;
            if (new Plane(Vector3.up, Vector3.zero).Raycast(ray, out enter))
            {
                OnTap(ray.GetPoint(enter));
            }
        }
    }

    private void OnTap(Vector3 point)
    {
        Entity picked = null;
        float pickedSqr = PICK_DISTANCE * PICK_DISTANCE;
        foreach (TeamID teamId in System.Enum.GetValues(typeof(TeamID)))
        {
            List<Entity> entities = Context.Me.TeamManager.GetTeam(teamId).EntityList;
            for (int i = 0; i < entities.Count; i++)
            {
                Vector3 diff = entities[i].Position - point;
                diff.y = 0f;
                if (EntityUtils.IsValidAndAlive(entities[i]) && diff.sqrMagnitude <= pickedSqr)
                {
                    pickedSqr = diff.sqrMagnitude;
                    picked = entities[i];
                }
            }
        }

        if (picked != null)
        {
            Context.Me.EventManager.SendEvent(EventId.EntitySelected, picked);
        }
        else
        {
            Context.Me.EventManager.SendEvent(EventId.GroundTapped, point);
        }
    }
}
