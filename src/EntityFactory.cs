using UnityEngine;
using FlowCanvas;

namespace DordeVo
{
    /// <summary>
    /// Base of the entity factories: what every kind of entity shares.
    /// </summary>
    public class EntityFactory
    {
        public EntityFactory() { }

        /// <summary>
        /// An entity whose row names a flow script gets it from Resources/FlowScripts/, with the
        /// entity on the script's blackboard. The script runs while the entity is active.
        /// </summary>
        protected static void SetupBehaviourTreeAndScript(Entity entity, EntityVO vo)
        {
            if (string.IsNullOrEmpty(vo.FlowScript))
            {
                return;
            }

            FlowScriptController controller = entity.GO.AddComponent<FlowScriptController>();
            controller.graph = Resources.Load<FlowScript>("FlowScripts/" + vo.FlowScript);
            controller.blackboard.SetVariableValue(Utils.ENTITY_VARIABLE, entity);
            entity.Add<ScriptComponent>().FlowScriptController = controller;
        }
    }
}
