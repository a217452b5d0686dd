/*
 * Turns this entity into one owned by a team when it dies to an attack, when the player hires it
 * and can pay its cost, or when a trigger zone action names it. OnEvent is the single entry point.
 * Each branch checks that the event concerns this entity and that IsCaptured is still false, then
 * calls CaptureEntity or switches team itself. Because every capture path checks IsCaptured,
 * capture happens at most once until Initialize resets it. Whether the entity can be hired is
 * reported to the UI through HireableTargetChanged events, carrying either this entity or null.
 */
using UnityEngine.Analytics;
using System.Collections.Generic;


public class CapturableComponent : EntityComponentBase
{
    public const float WANDER_DISTANCE = 25f;


    public bool IsCaptured
    {
        get;
        private set;
    }


    #region EntityComponentBase implementation


    public override void RegisterEvents()
    {
        // These two are registered on the shared event manager, so every instance receives them;
        // the handlers below compare args.Entity with Entity to act only for this one.
        Context.Me.EventManager.RegisterObserver(EventId.EntityAboutToDie, OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.TriggerZoneActionPerformed, OnEvent);
        ObserveEvent(EventId.EntityTargetSet);
        ObserveEvent(EventId.SelectedEntitySet);
        ObserveEvent(EventId.EntityHireRequested);
    }


    public override void Initialize()
    {
        IsCaptured = false;
    }


    public override void OnEvent(EventId eventid, GameEvent args)
    {
        switch (eventid)
        {
            case EventId.EntityTargetSet: // upon this entity's target being set, we see if we can capture the target
            {
                var targetSetEvent = (TargetSetEvent)args;
                // Runs only when the selected entity targets this entity, so targeting by any
                // other entity sends no hireable update.
                if (!IsCaptured && targetSetEvent.Target != null && targetSetEvent.Target == Entity && targetSetEvent.Entity == Context.Me.SelectionManager.SelectedEntity)
                {
                    CheckIfTargetCanBeHired();
                }
                break;
            }
            case EventId.EntityAboutToDie: // capture can be made upon this entity's death by attack
            {
                // The capturable flag comes from the character's data row, so entities without it
                // die normally.
                if (!IsCaptured && args.Entity != null && args.Entity == Entity && Entity.Get<CharacterComponent>().CharacterRow.IsCapturable)
                {
                    var damageEvent = (DamageReceivedEvent)args;
                    var newTeamId = damageEvent.Attacker.TeamId;
                    // A FriendlyNeutral attacker would leave the captive neutral, so it is moved
                    // to Friendly instead.
                    if (newTeamId == TeamID.FriendlyNeutral) // for now, lets keep the capturable entities under the 'Friendly' team
                        newTeamId = TeamID.Friendly;

                    // False marks the capture as not hired, which gives the analytics event a
                    // "captured-" prefix.
                    CaptureEntity(newTeamId, false);

                    Context.Me.EventManager.SendEvent(EventId.EntityCaptured, Entity);
                }
                break;
            }
            case EventId.EntityHireRequested:
            {
                if (!IsCaptured && args.Entity != null && args.Entity == Entity)
                {
                    var characterComponent = Entity.Get<CharacterComponent>();
                    var hireCostId = characterComponent.CharacterRow.HireCostId; // this is what generates the CostVO
                    // The entity must be both hireable and affordable; otherwise nothing happens
                    // and no event is sent.
                    if (characterComponent.CharacterRow.IsHireable && Context.Me.ResourceManager.IsCostAffordable(hireCostId))
                    {
                        // capture the target
                        CaptureEntity(TeamID.Friendly, true);
                        // The team change and the EntityHired event come before the cost is
                        // consumed, since the affordability check above already passed.
                        Context.Me.EventManager.SendEvent(EventId.EntityHired, Entity);
                        Context.Me.ResourceManager.TryConsumingCost(hireCostId, Entity);
                    }
                }
                break;
            }
            case EventId.TriggerZoneActionPerformed:
            {
                // StringValue carries the trigger zone id passed to HandleTriggerZoneAction.
                if (args.Entity != null && args.Entity == Entity)
                    HandleTriggerZoneAction(args.StringValue);
                break;
            }
            case EventId.SelectedEntitySet:
            {
                // Any change of selection clears the hireable target. Every instance of this
                // component sends it, since this case does not filter by entity.
                Context.Me.EventManager.SendEvent(EventId.HireableTargetChanged, (Entity)null, null);
                break;
            }
        }
    }


    #endregion


    #region Public methods


    private void CaptureEntity(TeamID teamId, bool isHired)
    {
        // Set before the stat changes, so the guards in OnEvent already block a second capture.
        IsCaptured = true;


        // assign new Stat multipliers now that we own the entity
        Entity.Get<HealthComponent>().SetAllHealth(Entity.Get<HealthComponent>().MaxHealth * DebugEngine.Instance.capturedHealthStatMultiplier);


        // Attack is multiplied from its current value, while vision range below is recomputed from
        // the row's base value. For example, with base vision 10 and multiplier 1.5, range becomes
        // 15 whatever it was before.
        Entity.Get<WeaponComponent>().AttackPower = Entity.Get<WeaponComponent>().AttackPower * DebugEngine.Instance.capturedAttackStatMultiplier;


        Entity.Get<TargetComponent>().VisionRange = Entity.Get<CharacterComponent>().CharacterRow.TargetVisionRange * DebugEngine.Instance.capturedVisionRangeMultiplier;


        // Switching team happens after the stat changes, so the entity joins its new team already
        // boosted.
        Utils.SwitchToTeam(teamId, Entity);

        // track units captured
        var unitCapturedId = string.Format("{0}-{1}", isHired ? "hired" : "captured", Entity.TypeId);
        // The event name joins the capture kind and type id, for example "hired-" followed by the
        // TypeId, and records the current day.
        Analytics.CustomEvent(unitCapturedId, new Dictionary<string, object>
        {
            { "dayNumber", Context.Me.GameplayManager.Days }
        });
    }


    #endregion


    #region Private methods


    /// <summary>
    /// checks if the target can be hired or controlled. If so, it sends out an event
    /// specifying the target entity instance. If not, it sends out an event with a
    /// null specified as target.
    /// </summary>
    private void CheckIfTargetCanBeHired()
    {
        bool canHire = false;
        var charComp = Entity.Get<CharacterComponent>();

        // Only the data row's hireable flag is checked here; affordability is checked later, when
        // hiring is requested.
        if (charComp.CharacterRow.IsHireable)
        {
            canHire = true;
        }

        // Sending null tells listeners that this target cannot be hired.
        Context.Me.EventManager.SendEvent(EventId.HireableTargetChanged, canHire ? Entity : null);
    }


    /// <summary>
    /// 捕获的
    /// </summary>
    private void HandleTriggerZoneAction(string triggerZoneId)
    {
        // Null or empty ids are ignored before the switch.
        if (string.IsNullOrEmpty(triggerZoneId))
        {
            return;
        }

        // characterType is set but not read below.
        var characterType = CharacterType.Nothing;
        EventId responseEventId = EventId.Nothing;

        // Only these two zone ids do anything; any other id returns without changing the entity.
        switch (triggerZoneId)
        {
            case "bountyHunter":
            {
                characterType = CharacterType.BountyHunter;
                responseEventId = EventId.BountyHunterHired;
                break;
            }
            case "monster":
            {
                characterType = CharacterType.Monster;
                responseEventId = EventId.EntityCaptured;
                break;
            }
            default:
            {
                return;
            }
        }

        // 没有被捕获的才能
        if (IsCaptured == false)
        {
            var healthComp = Entity.Get<HealthComponent>();
            // Health is restored to full, and no capture multipliers apply on this path, unlike
            // CaptureEntity. No analytics event is sent here either.
            healthComp.SetCurHealth(healthComp.MaxHealth);

            // transition to Controlled state
            Utils.SwitchToTeam(TeamID.Friendly, Entity);
            IsCaptured = true;
            // Sends BountyHunterHired or EntityCaptured, depending on the zone id matched above.
            Context.Me.EventManager.SendEvent(responseEventId, Entity);
        }
    }


    #endregion
}
