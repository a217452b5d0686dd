/*
 * Exposes one float input unchanged as an output value, so a constant or wired float can feed
 * several nodes through a single port.
 */
using ParadoxNotion.Design;

namespace FlowCanvas.Nodes
{
    [Category("Custom/Utility")]
    [Name("Float Value")]
    public class FloatValueNode : FlowControlNode
    {
        private ValueInput<float> floatValue;

        protected override void RegisterPorts()
        {
            floatValue = this.AddValueInput<float>("Value");

            this.AddValueOutput<float>("Output", GetValue);
        }

        private float GetValue()
        {
            return floatValue.value;
        }
    }
}
