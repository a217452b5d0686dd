using System.Collections.Generic;

/// <summary>
/// A brain AIBrainManager evaluates: its actions, and what to do with the best one.
/// </summary>
public interface IAIBrainComponent
{
    List<GameComponentBase> GetComponents();
    void OnActionFound(AIActionBase action);
}
