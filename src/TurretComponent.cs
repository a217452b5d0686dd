using UnityEngine;

/// <summary>
/// A tower's turret: the view's "Turret" child. A turret keeps itself aimed at the nearest hostile
/// entity in sight.
/// </summary>
public class TurretComponent : EntityComponentBase
{
    public TurretComponent() { }

    public GameObject TurretGO
    {
        get { return Utils.FindGameObject(Entity.Get<ViewComponent>().ViewGO, "Turret"); }
    }

    public override void DoUpdate(float dt)
    {
        Entity target = null;
        TargetComponent targetComponent = Entity.Get<TargetComponent>();
        if (!EntityUtils.GetValidTarget(Entity, ref target) || !EntityUtils.IsTargetInWeaponRange(Entity, target))
        {
            targetComponent.Target = targetComponent.FindNearestHostile();
        }
    }
}
