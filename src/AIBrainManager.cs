/*
 * Spreads AI decision-making over frames. Brains are queued without duplicates, and DoUpdate
 * evaluates at most NUM_BRAINS_PER_FRAME of them per call, in arrival order. For each brain, every
 * action component not in cooldown scores itself, and the winner is handed back through
 * OnActionFound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AIBrainManager : ManagerBase {

    private Queue<IAIBrainComponent> brainQueue;
    /// <summary>
    /// Mirrors brainQueue so QueueBrain can reject a brain that is already waiting; both
    /// collections are always changed together.
    /// </summary>
    private HashSet<IAIBrainComponent> brainHash;
    private const int NUM_BRAINS_PER_FRAME = 5;

    public AIBrainManager() { }
	
	public override void Initialize () {
        brainQueue = new Queue<IAIBrainComponent>();
        brainHash = new HashSet<IAIBrainComponent>();
    }

    public override void DoUpdate(float dt) {
        for (int i = 0; i < NUM_BRAINS_PER_FRAME; i++) {
            // Execute the number of brains necessary to be processed or break if all were processed
            if (!TryProcessNextBrain()) {
                break;
            }
        }
    }

    public void QueueBrain(IAIBrainComponent brainComponent) {
        // Ignore it if it's already in the queue
        if (brainHash.Contains(brainComponent)) return;

        brainQueue.Enqueue(brainComponent);
        brainHash.Add(brainComponent);
    }

    private bool TryProcessNextBrain() {
        if (brainQueue.Count <= 0) return false;

        IAIBrainComponent brain = brainQueue.Dequeue();
        // The brain leaves the hash before it is evaluated, so it can be queued again, even from
        // inside OnActionFound.
        brainHash.Remove(brain);

        AIActionBase bestAction = null;
        float bestScore = 0;
        float currScore = 0;
        float currScoreMultiplier = 0;

        List<GameComponentBase> list = brain.GetComponents();
        for (int i = 0; i < list.Count; i++) {
            // Components that are not actions are skipped.
            AIActionBase action = list[i] as AIActionBase;
            if (action == null || action.IsInCooldown) continue;    // skip actions in cooldown

            action.Evaluate(out currScore, out currScoreMultiplier);

            // An action wins only if its score is strictly above the best so far, which starts at
            // 0, and its multiplier is positive; ties keep the earlier component. Scores 0.3, 0.7,
            // 0.7 pick the second action, and all-zero scores pick none.
            if (currScore > bestScore && currScoreMultiplier > 0) {
                bestScore = currScore;
                bestAction = action;
            }
        }

        if (bestAction != null) {
            brain.OnActionFound(bestAction);
        }

        return true;
    }

    public override void Destroy() {
        brainQueue.Clear();
        brainHash.Clear();
    }
}
