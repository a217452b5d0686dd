/*
 * Turns the blackboard entity horizontally toward its current target, on start and on every
 * update, until it faces the target. The action fails if the entity is invalid, has no target, the
 * target is out of weapon range, or the target check fails. It succeeds once the target is in
 * front.
 */
using UnityEngine;
using ParadoxNotion;
using NodeCanvas.Framework;
using ParadoxNotion.Services;
using ParadoxNotion.Design;

namespace ParadoxNotion.Services.Actions
{
    [Category("Custom/Actions")]
    public class RotateTowardsTargetAction : ActionTask
    {
        protected override void OnExecute()
        {
            Rotate();
        }

        protected override void OnUpdate()
        {
            Rotate();
        }

        private void Rotate()
        {
            Entity entity = blackboard.GetEntity();

            if (!EntityUtils.IsValid(entity))
            {
                EndAction(false);

                return;
            }

            Entity target = null;

            if (EntityUtils.GetValidTarget(entity, ref target) &&
                EntityUtils.IsTargetInWeaponRange(entity, target))
            {
                //NOTE: if has valid target, but it's not valid, flag action end.
                if (!EntityUtils.IsTargetValid(entity))
                {
                    EndAction(false);

                    return;
                }

                //NOTE: if target already in front, skip rotation.
                //also if target is in attack range.
                if (EntityUtils.IsTargetInFront(entity, target.Position))
                {
                    EndAction(true);

                    return;
                }

                Vector3 normalized = (target.Position - entity.Position).normalized;
                // Zeroing the height keeps the turn to yaw only, so the entity never tilts toward
                // targets above or below it.
                normalized.y = 0f;

                Quaternion lookRotation = Quaternion.LookRotation(normalized, Vector3.up);

                // Turns at up to 720 degrees per second. At a 0.02 s frame that is 14.4 degrees
                // per frame, so a half turn takes about 13 frames.
                entity.GO.transform.rotation = Quaternion.RotateTowards(entity.GO.transform.rotation, lookRotation, 720f * Time.deltaTime);

                // Re-checks after turning, so the action can finish in the same frame the entity
                // comes to face the target.
                if (EntityUtils.IsTargetInFront(entity, target.Position))
                {
                    EndAction(true);
                }
            }
            else
            {
                EndAction(false);
            }
        }
    }
}
