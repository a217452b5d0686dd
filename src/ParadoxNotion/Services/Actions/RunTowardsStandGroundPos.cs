/*
 * Starts moving the blackboard entity back to its stance's stand-ground position and succeeds
 * immediately, without waiting for it to arrive.
 */
using UnityEngine;
using ParadoxNotion;
using NodeCanvas.Framework;
using ParadoxNotion.Services;
using ParadoxNotion.Design;

namespace ParadoxNotion.Services.Actions
{
    [Category("Custom/Actions")]
    public class RunTowardsStandGroundPos : ActionTask
    {
        protected override void OnExecute()
        {
            Entity entity = blackboard.GetEntity();

            if (!EntityUtils.IsValid(entity))
            {
                EndAction(false);

                return;
            }

            StanceComponent stanceComponent = entity.Get<StanceComponent>();
            Vector3 pos = stanceComponent.StandGroundPosition;

            MoveComponent moveComp = entity.Get<MoveComponent>();

            // No new move is issued when the current destination already equals that position or
            // the entity is close enough. Repeated runs therefore don't reissue the move order.
            if (!Utils.IsEqual(pos, moveComp.Destination) && 
                !EntityUtils.IsPositionTooClose(entity, pos))
            {
                moveComp.StartMovingTo(pos);
            }

            EndAction(true);
        }
    }
}
