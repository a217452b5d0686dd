/*
 * On flow input, plays the visual effect with the given id at the blackboard entity's current
 * position with no rotation. An empty id does nothing. No flow continues past this node.
 */
using UnityEngine;
using ParadoxNotion.Design;

namespace FlowCanvas.Nodes
{
    [Description("Plays VFX on Entity")]
    [Category("Custom/Actions")]
    [Name("Play VFX on Entity")]
    public class PlayVFXOnEntity : FlowControlNode
    {
        private ValueInput<string> vfxId;

        protected override void RegisterPorts()
        {
            vfxId = this.AddValueInput<string>("VFX Id");

            AddFlowInput("In", PlayVFX);
        }

        private void PlayVFX(Flow f)
        {
            if (vfxId == null || string.IsNullOrEmpty(vfxId.value))
                return;

            Entity entity = graphBlackboard.GetEntity();

            Utils.PlayVFX(vfxId.value, entity.Position, Quaternion.identity);
        }
    }
}
