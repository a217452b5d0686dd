/*
 * Produces a random point around the blackboard entity that lies no closer than the minimum
 * distance and no farther than the maximum. It draws points in a sphere and redraws until one is
 * far enough.
 */
using UnityEngine;
using System;
using ParadoxNotion.Design;

namespace FlowCanvas.Nodes
{
    [Category("Custom/Utility")]
    [Name("Get Random Position")]
    public class GetRandomPosition : FlowControlNode
    {
        private ValueInput<Vector3> basePosition;
        private ValueInput<float> minDistance;
        private ValueInput<float> maxDistance;

        protected override void RegisterPorts()
        {
            basePosition = this.AddValueInput<Vector3>("Base");
            minDistance = this.AddValueInput<float>("Min Distance");
            maxDistance = this.AddValueInput<float>("Max Distance");

            this.AddValueOutput<Vector3>("Position", GetPosition);
        }

        private Vector3 GetPosition()
        {
            Entity entity = graphBlackboard.GetEntity();

            float minDist = minDistance.value;
            float maxDist = maxDistance.value;

            //NOTE: zero distance may cause permanent loop
            minDist = Mathf.Clamp(minDist, 0.01f, maxDist);
            // Raising the maximum to the minimum folds inverted ranges: min 7 and max 5 give min 5
            // (clamped to max) and max 5. That pair takes the sphere-surface branch below.
            maxDist = Mathf.Clamp(maxDist, minDist, maxDist);

            if (minDist >= maxDist)
                return UnityEngine.Random.onUnitSphere * maxDist + entity.Position;

            float distanceSqr = minDist * minDist;
            Vector3 newPosition = entity.Position;
            Vector3 diff = Vector3.zero;

            // Rejection sampling redraws points inside the max-radius ball that fall closer than
            // the minimum. For min 2 and max 5, only the shell between radius 2 and 5 is kept.
            while (diff.sqrMagnitude < distanceSqr)
            {
                newPosition = UnityEngine.Random.insideUnitSphere * maxDist + entity.Position;

                diff = (newPosition - entity.Position);
            }

            return newPosition;
        }
    }
}
