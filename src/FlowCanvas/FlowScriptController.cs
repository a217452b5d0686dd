using NodeCanvas.Framework;
using UnityEngine;

namespace FlowCanvas
{
    /// <summary>
    /// FlowScript Controller. This component expects a FlowScript and processes it.
    /// </summary>
    public class FlowScriptController : GraphOwner<FlowScript>
    {
    }
}
