/*
 * Plays a turret's attack animation on its separate turret GameObject. Initialize adds an
 * AnimationEventObject to that object if it has none. The component also observes weapon-ready
 * events and fires the Attack trigger on the turret's Animator when an event names its own entity.
 * Both steps do nothing when the entity lacks a TurretComponent or its TurretGO is null.
 */
using UnityEngine;
using DordeVo;

public class TurretArcherComponent : EntityComponentBase
{
    public TurretArcherComponent() : base() { }

    #region observer
    public override void RegisterEvents()
    {
        base.RegisterEvents();
        // Only this one event id is observed in addition to whatever the base class registers.
        ObserveEvent(EventId.EntityWeaponReadyToFire);
    }
    #endregion

    public override void Initialize()
    {
        base.Initialize();

        // make sure turret has animation event
        if (Entity.Has<TurretComponent>())
        {
            TurretComponent turret = Entity.Get<TurretComponent>();

            if (turret.TurretGO != null)
            {
                // for firing
                AnimationEventObject eventObj = turret.TurretGO.GetComponent<AnimationEventObject>();
                if (eventObj == null)
                {
                    turret.TurretGO.AddComponent<AnimationEventObject>();
                }
            }
        }
    }

    #region observer
    public override void OnEvent(EventId eventId, GameEvent args)
    {
        base.OnEvent(eventId, args);

        switch (eventId)
        {
            case EventId.EntityWeaponReadyToFire:
                OnEntityWeaponReadyToFire(args);
                break;
        }
    }

    private void OnEntityWeaponReadyToFire(GameEvent args)
    {
        // Events are observed by id, so those naming other entities, or no entity, must be
        // filtered out here.
        if (args.Entity != null && args.Entity == Entity)
        {
            if (Entity.Has<TurretComponent>())
            {
                if (Entity.Get<TurretComponent>().TurretGO != null)
                {
                    // The turret object must carry an Animator that has a trigger named Attack.
                    Entity.Get<TurretComponent>().TurretGO.GetComponent<Animator>().SetTrigger("Attack");
                }
            }
        }
    }
    #endregion 
}
