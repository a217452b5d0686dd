/*
 * Outputs the world position of the entity found on the graph's blackboard. The position is read
 * again on every pull, so it follows the entity as it moves.
 */
using UnityEngine;
using ParadoxNotion.Design;

namespace FlowCanvas.Nodes
{
    [Category("Custom/Actions")]
    [Name("Get Entity Position")]
    public class GetEntityPositionNode : FlowControlNode
    {
        protected override void RegisterPorts()
        {
            this.AddValueOutput<Vector3>("Position", GetEntityPosition);
        }

        private Vector3 GetEntityPosition()
        {
            Entity entity = graphBlackboard.GetEntity();

            return entity.Position;
        }
    }
}
