// Stand-in for FlowCanvas: flow graphs of nodes with flow and value ports, wired by the graph asset's connections.
using System;
using System.Collections.Generic;
using System.Text.Json;
using NodeCanvas.Framework;

namespace FlowCanvas
{
    public delegate void FlowHandler(Flow f);
    public delegate T ValueHandler<T>();

    public struct Flow
    {
        public float ticks;

        public Flow(float ticks)
        {
            this.ticks = ticks;
        }
    }

    public class FlowGraph : Graph
    {
    }

    public class FlowInput
    {
        internal readonly FlowHandler pointer;

        internal FlowInput(FlowHandler pointer)
        {
            this.pointer = pointer;
        }
    }

    public class FlowOutput
    {
        internal FlowInput target;

        public void Call(Flow f)
        {
            if (target != null) target.pointer(f);
        }
    }

    public abstract class ValueOutput
    {
        internal abstract object GetObjectValue();
    }

    public class ValueOutput<T> : ValueOutput
    {
        readonly ValueHandler<T> getter;

        internal ValueOutput(ValueHandler<T> getter)
        {
            this.getter = getter;
        }

        internal override object GetObjectValue()
        {
            return getter();
        }
    }

    public abstract class ValueInput
    {
        internal ValueOutput source;

        internal abstract void SetDefault(JsonElement value);
    }

    /// <summary>Pulls the connected output, or gives the constant stored on the port.</summary>
    public class ValueInput<T> : ValueInput
    {
        T constant;

        public T value { get { return source != null ? (T)source.GetObjectValue() : constant; } }

        internal override void SetDefault(JsonElement json)
        {
            if (typeof(T) == typeof(UnityEngine.Vector3)) constant = (T)(object)UnityEngine.Prefab.ToVector3(json);
            else if (typeof(T).IsEnum) constant = (T)Enum.Parse(typeof(T), json.GetString());
            else constant = json.Deserialize<T>();
        }
    }

    public abstract class FlowNode : Node
    {
        readonly Dictionary<string, object> inputs = new Dictionary<string, object>();
        readonly Dictionary<string, object> outputs = new Dictionary<string, object>();

        [AttributeUsage(AttributeTargets.Class)]
        public class ContextDefinedInputsAttribute : Attribute
        {
            public ContextDefinedInputsAttribute(params Type[] types) { }
        }

        protected abstract void RegisterPorts();

        internal override void OnCreate()
        {
            RegisterPorts();
        }

        public ValueInput<T> AddValueInput<T>(string name)
        {
            var port = new ValueInput<T>();
            inputs[name] = port;
            return port;
        }

        public ValueOutput<T> AddValueOutput<T>(string name, ValueHandler<T> getter)
        {
            var port = new ValueOutput<T>(getter);
            outputs[name] = port;
            return port;
        }

        public FlowInput AddFlowInput(string name, FlowHandler pointer)
        {
            var port = new FlowInput(pointer);
            inputs[name] = port;
            return port;
        }

        public FlowOutput AddFlowOutput(string name)
        {
            var port = new FlowOutput();
            outputs[name] = port;
            return port;
        }

        internal override void SetInputDefault(string portName, JsonElement value)
        {
            ((ValueInput)inputs[portName]).SetDefault(value);
        }

        internal override void Connect(string outPort, Node target, string inPort)
        {
            object input = ((FlowNode)target).inputs[inPort];
            object output = outputs[outPort];
            if (output is FlowOutput) ((FlowOutput)output).target = (FlowInput)input;
            else ((ValueInput)input).source = (ValueOutput)output;
        }
    }

    public abstract class FlowControlNode : FlowNode
    {
    }

    public abstract class EventNode : FlowNode
    {
    }
}
