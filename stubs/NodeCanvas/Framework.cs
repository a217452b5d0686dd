// Stand-in for NodeCanvas (NodeCanvas.Framework): graphs, owners, blackboards and action tasks, plain but really run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using NodeCanvas.Framework.Internal;
using ParadoxNotion.Serialization;

namespace NodeCanvas.Framework
{
    public interface IBlackboard
    {
        T GetVariableValue<T>(string varName);
        void SetVariableValue(string varName, object value);
    }

    public class Blackboard : IBlackboard
    {
        readonly Dictionary<string, object> variables = new Dictionary<string, object>();

        public T GetVariableValue<T>(string varName)
        {
            object value;
            return variables.TryGetValue(varName, out value) ? (T)value : default(T);
        }

        public void SetVariableValue(string varName, object value)
        {
            variables[varName] = value;
        }
    }

    /// <summary>A graph asset: nodes by type name, port constants and connections (GraphSerializationData).</summary>
    public abstract class Graph : UnityEngine.Object
    {
        readonly List<Node> nodes = new List<Node>();

        public IBlackboard blackboard { get; private set; }
        public bool isRunning { get; private set; }

        internal void Deserialize(string json)
        {
            var data = JSONSerializer.Deserialize<GraphSerializationData>(json);
            foreach (var nodeData in data.nodes)
            {
                var type = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(asm => { try { return asm.GetTypes(); } catch (ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null).ToArray(); } })
                    .First(t => t.FullName == nodeData.type && typeof(Node).IsAssignableFrom(t));
                var node = (Node)Activator.CreateInstance(type);
                node.graph = this;
                node.OnCreate();
                if (nodeData.inputs != null)
                {
                    foreach (var input in nodeData.inputs) node.SetInputDefault(input.Key, input.Value);
                }
                nodes.Add(node);
            }
            foreach (var c in data.connections)
            {
                nodes[c.from].Connect(c.@out, nodes[c.to], c.@in);
            }
        }

        /// <summary>
        /// Takes only a blackboard here; NodeCanvas's StartGraph also takes the agent component the
        /// graph runs for.
        /// </summary>
        public void StartGraph(IBlackboard graphBlackboard)
        {
            blackboard = graphBlackboard;
            isRunning = true;
            foreach (var node in nodes) node.OnGraphStarted();
        }

        public void Stop()
        {
            isRunning = false;
            foreach (var node in nodes) node.OnGraphStoped();
        }
    }

    public abstract class Node
    {
        public Graph graph { get; internal set; }

        public IBlackboard graphBlackboard { get { return graph.blackboard; } }

        public virtual void OnGraphStarted() { }
        public virtual void OnGraphStoped() { }

        internal virtual void OnCreate() { }
        internal abstract void SetInputDefault(string portName, JsonElement value);
        internal abstract void Connect(string outPort, Node target, string inPort);
    }

    /// <summary>Starts its graph when enabled and stops it when disabled.</summary>
    public class GraphOwner<T> : UnityEngine.MonoBehaviour where T : Graph
    {
        public T graph { get; set; }
        public IBlackboard blackboard { get; set; } = new Blackboard();

        void OnEnable()
        {
            StartBehaviour();
        }

        void OnDisable()
        {
            StopBehaviour();
        }

        public void StartBehaviour()
        {
            if (graph != null && !graph.isRunning) graph.StartGraph(blackboard);
        }

        public void StopBehaviour()
        {
            if (graph != null && graph.isRunning) graph.Stop();
        }
    }

    public abstract class BBParameter
    {
        /// <summary>The blackboard variable this parameter reads, or null for its own value.</summary>
        public string name { get; set; }
        public IBlackboard bb { get; set; }

        public bool useBlackboard { get { return !string.IsNullOrEmpty(name); } }

        protected abstract object objectValue { get; set; }
    }

    [Serializable]
    public class BBParameter<T> : BBParameter
    {
        protected T _value;

        public T value
        {
            get { return useBlackboard ? bb.GetVariableValue<T>(name) : _value; }
            set
            {
                if (useBlackboard) bb.SetVariableValue(name, value);
                else _value = value;
            }
        }

        protected override object objectValue
        {
            get { return value; }
            set { this.value = (T)value; }
        }
    }

    /// <summary>
    /// Only three values here; NodeCanvas's Status also has Resting, Optional and Error.
    /// </summary>
    public enum Status
    {
        Failure,
        Success,
        Running
    }

    public abstract class Task
    {
        public IBlackboard blackboard { get; protected set; }
    }

    /// <summary>Runs on a blackboard from OnExecute, then OnUpdate each call, until EndAction.</summary>
    public abstract class ActionTask : Task
    {
        bool running;
        Status status;

        protected virtual void OnExecute() { }
        protected virtual void OnUpdate() { }

        /// <summary>One tick, as a behaviour tree gives it; Running until the task ends.</summary>
        public Status ExecuteAction(IBlackboard agentBlackboard)
        {
            // No agent is bound here, unlike NodeCanvas's ExecuteAction(agent, blackboard); the
            // blackboard is taken only on a tick that starts the action.
            if (!running)
            {
                blackboard = agentBlackboard;
                running = true;
                OnExecute();
            }
            else
            {
                OnUpdate();
            }
            return running ? Status.Running : status;
        }

        protected void EndAction(bool success)
        {
            running = false;
            status = success ? Status.Success : Status.Failure;
        }
    }
}

namespace NodeCanvas.Framework.Internal
{
    public class GraphSerializationData
    {
        public List<NodeData> nodes { get; set; } = new List<NodeData>();
        public List<ConnectionData> connections { get; set; } = new List<ConnectionData>();

        public class NodeData
        {
            public string type { get; set; }
            public Dictionary<string, JsonElement> inputs { get; set; }
        }

        public class ConnectionData
        {
            public int from { get; set; }
            public string @out { get; set; }
            public int to { get; set; }
            public string @in { get; set; }
        }
    }
}

namespace ParadoxNotion.Serialization
{
    public static class JSONSerializer
    {
        public static T Deserialize<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }
    }
}

namespace ParadoxNotion.Design
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CategoryAttribute : Attribute
    {
        public CategoryAttribute(string category) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class NameAttribute : Attribute
    {
        public NameAttribute(string name) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DescriptionAttribute : Attribute
    {
        public DescriptionAttribute(string description) { }
    }
}
