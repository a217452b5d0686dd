/*
 * Blackboard parameter for a task's agent that always yields a Component or null. A GameObject
 * taken from the blackboard becomes its Transform, and any other non-component object reads as
 * null.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion;
using System;

namespace NodeCanvas.Framework {

    [Serializable]
    public class TaskAgent : BBParameter<UnityEngine.Object> {

        new public UnityEngine.Object value {
            get
            {
                if ( useBlackboard )
                {
                    var v = base.value;
                    if ( v == null ) { return null; }
                    if ( v is GameObject ) { return ( v as GameObject ).transform; }
                    if ( v is Component ) { return (Component)v; }
                    return null;
                } else
                {
                    // Without the blackboard, the stored object is returned only if it is a
                    // Component. A stored GameObject reads as null here, unlike in the blackboard
                    // branch.
                    return _value as Component;
                }
            }
            set
            {
                _value = value;
            }
        }

        protected override object objectValue {
            get { return this.value; }
            set { this.value = (UnityEngine.Object)value; }
        }
    }
}
