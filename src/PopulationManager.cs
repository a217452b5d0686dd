/*
 * Tracks friendly population against the housing limit. OnEvent reacts to entities being
 * initialized or dying: houses raise or lower the capacity, which is clamped into PopulationMax,
 * and friendly characters add or remove their population space. Every change sends
 * PopulationValueChanged with the current count, and HasSpace lets callers check for room before
 * adding someone.
 */
using UnityEngine;

public class PopulationManager : ManagerBase {
    private const int MIN_POPULATION = 2;
    private const int MAX_GAME_POPULATION = 50;

    public int Population { get; private set; }
    public int PopulationMax { get; private set; }
    private int populationCapacity;

    public PopulationManager() { }

    public override void RegisterEvents() {
        Context.Me.EventManager.RegisterObserver(EventId.EntityInitialized, OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.EntityDied, OnEvent);
        // Resets the counters to their starting values when events are registered: no population,
        // and a limit of MIN_POPULATION.
        Destroy();
    }

    public override void Destroy() {
        Population = 0;
        populationCapacity = MIN_POPULATION;
        PopulationMax = MIN_POPULATION;
        UpdatePopulation(0);
    }

    #region Event Handlers

    public override void OnEvent(EventId eventId, GameEvent args) {
        int popDeltaValue = 0;
        Entity entity = null;
        switch (eventId) {
            case EventId.EntityDied:
                entity = args.Entity;
                if (entity.Has<BuildingComponent>()) {
                    if (entity.Get<BuildingComponent>().BuildingType == BuildingType.House) {
                        int housePopCapacity = entity.Get<BuildingComponent>().DataVO.PopulationCapacity;
                        // Only PopulationMax is clamped; capacity is kept unclamped. So a capacity
                        // of 60 shows 50, and losing a 5-slot house drops it to 55, which still
                        // shows 50.
                        populationCapacity -= housePopCapacity;
                        ClampPopulationMax();
                        // A zero delta still sends PopulationValueChanged, so listeners refresh
                        // after the limit moves.
                        UpdatePopulation(0);
                    }
                } else if (entity.Has<CharacterComponent>()) {
                    // Only friendly characters lower the population, by the PopulationSpace they
                    // took when they were added.
                    if (entity.TeamId == TeamID.Friendly) {
                        popDeltaValue = -entity.Get<CharacterComponent>().CharacterRow.PopulationSpace;
                        UpdatePopulation(popDeltaValue);
                    }
                }
                break;
            case EventId.EntityInitialized:
                entity = args.Entity;
                if (entity.Has<BuildingComponent>()) {
                    if (entity.Get<BuildingComponent>().BuildingType == BuildingType.House) {
                        int housePopCapacity = entity.Get<BuildingComponent>().DataVO.PopulationCapacity;
                        populationCapacity += housePopCapacity;
                        ClampPopulationMax();
                        UpdatePopulation(0);
                    }
                } else if (entity.Has<CharacterComponent>() && entity.TeamId == TeamID.Friendly) {
                    EntityVO entityVO = entity.Get<CharacterComponent>().CharacterRow;
                    popDeltaValue = entityVO.PopulationSpace;
                    UpdatePopulation(popDeltaValue);
                }
                break;
        }
    }
    #endregion

    /// <summary>
    /// Clamp PopulationMax between MIN_POPULATION and MAX_GAME_POPULATION
    /// </summary>
    private void ClampPopulationMax() {
        // Starting from 2, houses of 3 and 4 give a capacity of 2 + 3 + 4 = 9. PopulationMax never
        // shows below 2, even if capacity drops lower.
        PopulationMax = Mathf.Clamp(populationCapacity, MIN_POPULATION, MAX_GAME_POPULATION);
    }

    /// <summary>
    /// Update the current population based on the delta value provided
    /// Send an event if the Population changed
    /// </summary>
    /// <param name="delta"></param>
    private void UpdatePopulation(int delta) {
        Population += delta;
        // Floors at 0, so a death that was never counted cannot push the population negative.
        Population = Mathf.Max(Population, 0);
        Context.Me.EventManager.SendEvent(EventId.PopulationValueChanged, Population);
    }

    /// <summary>
    /// Returns if there is space for one more population
    /// </summary>
    /// <param name="showNotif">Should send an event if there is no population space</param>
    /// <returns></returns>
    public bool HasSpace(bool showNotif = false) {
        // The comparison is strictly less, so at Population 9 and PopulationMax 9 there is no
        // space. The count may still exceed the max after a house is lost.
        bool hasSpace = Population < PopulationMax;
        if (!hasSpace) {
            if (showNotif) Context.Me.EventManager.SendEvent(EventId.PopulationLimitReached);
        }
        return hasSpace;
    }
}
