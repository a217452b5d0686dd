/*
 * Game event that carries two string ids: a VFX id and a locator id.
 */
using UnityEngine;
using DordeVo;

public class AnimationVFXReceivedEvent : GameEvent
{
    public AnimationVFXReceivedEvent() { }

    public string VFXId { get; set; }
    public string LocatorId { get; set; }
}
