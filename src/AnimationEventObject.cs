/*
 * Turns animation events raised on a model into game events on the event bus, tagging each with
 * the entity found by walking up from this object to the first ancestor that carries an EntityRef.
 */
using UnityEngine;

/// <summary>
/// Receives a model's animation events and passes them on as game events for its entity.
/// </summary>
public class AnimationEventObject : MonoBehaviour
{
    private Entity GetEntity()
    {
        // The walk starts at this object itself, so a model placed directly on the entity's root
        // object also resolves; the result is null when no ancestor has an EntityRef.
        for (Transform t = transform; t != null; t = t.parent)
        {
            EntityRef entityRef = t.GetComponent<EntityRef>();
            if (entityRef != null)
            {
                return entityRef.Entity;
            }
        }
        return null;
    }

    public void OnAnimationSFX(string sfxId)
    {
        Context.Me.EventManager.SendEvent(EventId.AnimationEventSFXReceived, GetEntity(), sfxId);
    }

    public void OnAnimationVFX(string vfxIdAndLocator)
    {
        // "vfxId" or "vfxId:locatorId"
        string[] parts = vfxIdAndLocator.Split(':');
        AnimationVFXReceivedEvent args = new AnimationVFXReceivedEvent();
        args.Entity = GetEntity();
        args.VFXId = parts[0];
        args.LocatorId = parts.Length > 1 ? parts[1] : null;
        Context.Me.EventManager.SendEvent(EventId.AnimationEventVFXReceived, args);
    }

    public void OnAnimationShoot()
    {
        Context.Me.EventManager.SendEvent(EventId.ShootProjectileRequested, GetEntity());
    }
}
