/*
 * On flow input, raises a resource-reward event carrying the blackboard entity and the given cost
 * id, for listeners on the event manager to handle.
 */
using ParadoxNotion.Design;

namespace FlowCanvas.Nodes
{
    [Name("Reward Resource Cost")]
    [Description("Rewards resources based on given CMS cost Id")]
    [Category("Custom/Actions")]
    [FlowNode.ContextDefinedInputs(typeof(string))]
    public class RewardResourceCostNode : FlowControlNode
    {
        private ValueInput<string> rewardCost;
        private FlowOutput outFlow;

        protected override void RegisterPorts()
        {
            rewardCost = this.AddValueInput<string>("RewardCostId");
            outFlow = AddFlowOutput("Rewarded");

            AddFlowInput("In", GiveReward);
        }

        private void GiveReward(Flow f)
        {
            if (rewardCost != null &&
                !string.IsNullOrEmpty(rewardCost.value))
            {
                Context.Me.EventManager.SendEvent(EventId.ResourceRewardReceivedFromEntity, graphBlackboard.GetEntity(), rewardCost.value);
            }

            // Flow continues even when no id was given and nothing was sent, so downstream nodes
            // run either way.
            outFlow.Call(f);
        }
    }
}
