/*
 * Entity component that only holds the FlowScriptController attached for this entity, with no
 * logic of its own.
 */
using UnityEngine;
using DordeVo;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

using FlowCanvas;
using ParadoxNotion.Serialization;
using NodeCanvas.Framework.Internal;

public class ScriptComponent : EntityComponentBase
{
    public ScriptComponent() { }
    public FlowScriptController FlowScriptController { get; set; }
}
