/// <summary>
/// A resource site: while it holds resources it asks for a worker villager (WorkerVillagerNeeded),
/// and with one it turns its amount into the village stock over time until it is empty.
/// </summary>
public class BuildingResourceComponent : EntityComponentBase
{
    private const float WORK_INTERVAL = 0.5f;
    private const int WORK_AMOUNT = 1;
    private const float WORKER_REQUEST_INTERVAL = 1f;

    private ResourceType resourceType;
    private bool isStorage;
    private int amount;
    private float timer;

    public BuildingResourceComponent() { }

    public Entity Worker { get; private set; }

    public override void Initialize()
    {
        Worker = null;
        timer = 0;
    }

    public bool HasWorker()
    {
        return EntityUtils.IsValidAndAlive(Worker);
    }

    public bool IsResourceSiteBuilding()
    {
        return !isStorage && resourceType != ResourceType.Nothing;
    }

    public void SetResourceType(ResourceType resourceType, bool isStorage)
    {
        this.resourceType = resourceType;
        this.isStorage = isStorage;
    }

    public void SetResourceAmount(int amount)
    {
        this.amount = amount;
    }

    /// <summary>
    /// The villager takes this site's resource type, so it is no longer idle, and walks to it.
    /// </summary>
    public void SetWorker(Entity worker)
    {
        Worker = worker;
        worker.Get<CharacterResourceComponent>().SetResourceType(resourceType);
        worker.Get<MoveComponent>().StartMovingTo(Entity.Position);
    }

    public override void DoUpdate(float dt)
    {
        if (!IsResourceSiteBuilding() || amount <= 0)
        {
            return;
        }

        timer += dt;
        if (!HasWorker())
        {
            if (timer >= WORKER_REQUEST_INTERVAL)
            {
                timer = 0;
                Context.Me.EventManager.SendEvent(EventId.WorkerVillagerNeeded, Entity);
            }
            return;
        }

        if (timer >= WORK_INTERVAL)
        {
            timer = 0;
            int produced = System.Math.Min(WORK_AMOUNT, amount);
            amount -= produced;
            Context.Me.ResourceManager.AddResource(resourceType, produced);

            if (amount <= 0)
            {
                // The site is spent: its villager is idle again.
                Worker.Get<CharacterResourceComponent>().SetResourceType(ResourceType.Nothing);
                Worker = null;
            }
        }
    }
}
