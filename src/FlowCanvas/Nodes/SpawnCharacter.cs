/*
 * On flow input, asks the spawn manager for a character with the given id at the given position
 * and team. It then continues through the Out port.
 */
using UnityEngine;
using ParadoxNotion.Design;

namespace FlowCanvas.Nodes
{
    [Category("Custom/Actions")]
    [Name("Spawn Character")]
    public class SpawnCharacter : FlowControlNode
    {
        private ValueInput<string> characterId;
        private ValueInput<Vector3> spawnPos;
        private ValueInput<TeamID> teamId;
        private FlowOutput fOut;

        protected override void RegisterPorts()
        {
            AddFlowInput("In", Process);

            characterId = this.AddValueInput<string>("Character Id");
            spawnPos = this.AddValueInput<Vector3>("Spawn Position");
            teamId = this.AddValueInput<TeamID>("Team");
            fOut = AddFlowOutput("Out");
        }

        private void Process(Flow f)
        {
            // An empty id skips the spawn without stopping the flow. Position and team are read
            // only when a spawn happens.
            if (!string.IsNullOrEmpty(characterId.value))
            {
                Context.Me.SpawnManager.SpawnCharacter(characterId.value, spawnPos.value, teamId.value);
            }

            fOut.Call(f);
        }
    }
}
