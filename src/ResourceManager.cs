/// <summary>
/// The village stock of food, wood and gold. A new game starts with the level's starting cost;
/// costs are CostVO ids.
/// </summary>
public class ResourceManager : ManagerBase, ISaveable
{
    public ResourceManager() { }

    public int Food { get; private set; }
    public int Wood { get; private set; }
    public int Gold { get; private set; }

    public override void Initialize()
    {
        SetResources(0, 0, 0);
    }

    public override void RegisterEvents()
    {
        ObserveEvent(EventId.GameStarted);
        ObserveEvent(EventId.ResourceRewardReceivedFromEntity);
        ObserveEvent(EventId.IAPConsumablePurchased);
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        switch (eventId)
        {
            case EventId.GameStarted:
                // A loaded game already has its stock; a new one adds the level's starting stock
                // to what was bought in the menu.
                if (!args.BoolValue)
                {
                    AddCost(Context.Me.LevelManager.LevelVO.StartingCostId);
                }
                break;
            case EventId.ResourceRewardReceivedFromEntity:
            case EventId.IAPConsumablePurchased:
                // The cost row named by the reward (a product id for a purchase) is the reward.
                AddCost(args.StringValue);
                break;
        }
    }

    #region Costs
    public bool IsCostAffordable(string costId)
    {
        if (string.IsNullOrEmpty(costId))
        {
            return true;
        }
        CostVO cost = BaseVO.GetVO<CostVO>(costId);
        return Food >= cost.Food && Wood >= cost.Wood && Gold >= cost.Gold;
    }

    public bool TryConsumingCost(string costId, Entity entity)
    {
        if (string.IsNullOrEmpty(costId) || !IsCostAffordable(costId))
        {
            return false;
        }
        CostVO cost = BaseVO.GetVO<CostVO>(costId);
        SetResources(Food - cost.Food, Wood - cost.Wood, Gold - cost.Gold);
        return true;
    }

    private void AddCost(string costId)
    {
        CostVO cost = BaseVO.GetVO<CostVO>(costId);
        SetResources(Food + cost.Food, Wood + cost.Wood, Gold + cost.Gold);
    }

    public void AddResource(ResourceType resourceType, int amount)
    {
        switch (resourceType)
        {
            case ResourceType.Food: SetResources(Food + amount, Wood, Gold); break;
            case ResourceType.Wood: SetResources(Food, Wood + amount, Gold); break;
            case ResourceType.Gold: SetResources(Food, Wood, Gold + amount); break;
        }
    }

    private void SetResources(int food, int wood, int gold)
    {
        Food = food;
        Wood = wood;
        Gold = gold;
        Context.Me.EventManager.SendEvent(EventId.ResourcesChanged);
    }
    #endregion

    #region Save/Load
    public void Load(ES2Reader reader)
    {
        int food = reader.Read<int>();
        int wood = reader.Read<int>();
        int gold = reader.Read<int>();
        SetResources(food, wood, gold);
    }

    public void Save(ES2Writer writer)
    {
        writer.Write<int>(Food);
        writer.Write<int>(Wood);
        writer.Write<int>(Gold);
    }
    #endregion
}
