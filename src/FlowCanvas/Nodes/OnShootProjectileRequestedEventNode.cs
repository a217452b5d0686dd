/*
 * Fires a flow output when the game reports that the entity on this graph's blackboard requested a
 * projectile shot. The node registers an observer with the shared event manager when the graph
 * starts and removes it when the graph stops, passing the same callback both times.
 */
using ParadoxNotion.Design;

namespace FlowCanvas.Nodes
{
    [Category("Custom/Events")]
    [Name("On Shoot Projectile Requested Event")]
    [Description("Called when specified game event is received")]
    public class OnShootProjectileRequestedEventNode : EventNode
    {
        private FlowOutput enter;

        protected override void RegisterPorts()
        {
            enter = AddFlowOutput("要求射弹");
        }

        public override void OnGraphStarted()
        {
            Context.Me.EventManager.RegisterObserver(EventId.ShootProjectileRequested, OnEvent);
        }

        public override void OnGraphStoped()
        {
            Context.Me.EventManager.UnregisterObserver(EventId.ShootProjectileRequested, OnEvent);
        }

        private void OnEvent(EventId eventId, GameEvent args)
        {
            Entity entity = graphBlackboard.GetEntity();

            // Re-checks the id in case the callback is reached for another event.
            if (eventId != EventId.ShootProjectileRequested)
            {
                return;
            }
            // Only requests made by this graph's own entity trigger the output. Events without an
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
