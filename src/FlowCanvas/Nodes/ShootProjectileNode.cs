/*
 * On flow input, makes the weapon component of the blackboard entity fire the projectile with the
 * given id.
 */
using ParadoxNotion.Design;

namespace FlowCanvas.Nodes
{
    [Category("Custom/Actions")]
    [Description("Shoot Projectile")]
    [Name("Shoot Projectile")]
    public class ShootProjectileNode : FlowControlNode
    {
        private ValueInput<string> projectileId;

        protected override void RegisterPorts()
        {
            projectileId = this.AddValueInput<string>("Projectile Id");

            AddFlowInput("In", DoAction);
        }

        private void DoAction(Flow f)
        {
            if (projectileId == null || string.IsNullOrEmpty(projectileId.value))
                return;

            Entity entity = graphBlackboard.GetEntity();

            // An empty id or an invalid entity stops here silently. Because the node has no flow
            // output, nothing runs after it in any case.
            if (!EntityUtils.IsValid(entity))
                return;

            WeaponComponent weaponComponent = entity.Get<WeaponComponent>();

            weaponComponent.ShootProjectile(projectileId.value);
        }
    }
}
