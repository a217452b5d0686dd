/*
 * On flow input, asks the event manager to play the sound with the given id through the blackboard
 * entity's audio source. An empty id is ignored. There is no flow output, so execution ends at
 * this node.
 */
using UnityEngine;
using ParadoxNotion.Design;

namespace FlowCanvas.Nodes
{
    [Category("Custom/Actions")]
    [Name("Play SFX on Entity")]
    [Description("Plays SFX on Entity")]
    public class PlaySFXOnEntity : FlowControlNode
    {
        private ValueInput<string> sfxId;

        protected override void RegisterPorts()
        {
            sfxId = this.AddValueInput<string>("SFX Id");

            AddFlowInput("In", PlaySFX);
        }

        private void PlaySFX(Flow f)
        {
            if (sfxId == null || string.IsNullOrEmpty(sfxId.value))
                return;

            Entity entity = graphBlackboard.GetEntity();

            Context.Me.EventManager.SendEvent(EventId.PlaySFX, entity.AudioSource, sfxId.value);
        }
    }
}
