/*
 * Fires a flow output when the game reports the death of the entity held on this graph's
 * blackboard. The node registers an observer with the shared event manager when the graph starts
 * and removes it when the graph stops, passing the same callback both times.
 */
using ParadoxNotion.Design;

namespace FlowCanvas.Nodes
{
    [Category("Custom/Events")]
    [Name("On Entity Died Event")]
    [Description("Called when specified game event is received")]
    public class OnEntityDiedEventNode : EventNode
    {
        private FlowOutput enter;

        protected override void RegisterPorts()
        {
            enter = AddFlowOutput("On Entity Died");
        }

        public override void OnGraphStarted()
        {
            Context.Me.EventManager.RegisterObserver(EventId.EntityDied, OnEvent);
        }

        public override void OnGraphStoped()
        {
            Context.Me.EventManager.UnregisterObserver(EventId.EntityDied, OnEvent);
        }

        private void OnEvent(EventId eventId, GameEvent args)
        {
            Entity entity = graphBlackboard.GetEntity();

            // Re-checks the id in case the callback is reached for another event.
            if (eventId != EventId.EntityDied)
            {
                return;
            }
            // Only the death of this graph's own entity triggers the output. Events without an
            // entity are dropped.
            if (args.Entity != null &&
                args.Entity == entity)
            {
                OnEventReceived();
            }
        }

        private void OnEventReceived()
        {
            enter.Call(new Flow(1f));
        }
    }
}
