/// <summary>
/// The final ship is a buildable building: once it is built the scene's ship shows and
/// FinalShipBuilt is sent.
/// </summary>
public class FinalShipManager : ManagerBase, ISaveable
{
    /// <summary>
    /// Compared with the TypeId of every created building.
    /// </summary>
    private const string FINAL_SHIP_ID = "bldFinalShip";

    private bool isBuilt;

    public FinalShipManager() { }

    public override void Initialize()
    {
        // Hides the ship until a build or a load shows it.
        SetBuilt(false);
    }

    public override void RegisterEvents()
    {
        ObserveEvent(EventId.BuildingCreated);
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        switch (eventId)
        {
            case EventId.BuildingCreated:
                // Every BuildingCreated with this type id sends FinalShipBuilt again, even when
                // the ship already stands.
                if (args.Entity.TypeId == FINAL_SHIP_ID)
                {
                    SetBuilt(true);
                    Context.Me.EventManager.SendEvent(EventId.FinalShipBuilt);
                }
                break;
        }
    }

    private void SetBuilt(bool built)
    {
        isBuilt = built;
        SceneObjectContainer.Instance.FinalShip.SetActive(built);
    }

    #region Save/Load
    public void Load(ES2Reader reader)
    {
        // Reads the one flag Save writes and shows or hides the ship to match.
        SetBuilt(reader.Read<bool>());
    }

    public void Save(ES2Writer writer)
    {
        writer.Write<bool>(isBuilt);
    }
    #endregion
}
