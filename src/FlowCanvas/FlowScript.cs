/*
 * Serializable FlowGraph subtype that declares no members of its own.
 */
using System;

namespace FlowCanvas
{
    [Serializable]
    public class FlowScript : FlowGraph
    {
    }
}
