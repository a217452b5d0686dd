/*
 * Keeps a 7×7 grid of building cells, with row and column each running from -3 to 3, around the
 * town centre. Each cell holds a placed building entity and, optionally, a placeholder "site"
 * entity the player can build on. After every change RefreshSites runs. It marks empty cells that
 * sit orthogonally next to a live building as available, then spawns or removes placeholders to
 * match those flags and ShowBuildingSites. Events drive the changes: game start, a create-button
 * click, a building death and a ground tap. Save and Load move live buildings and their workers
 * through one shared record layout. Initialize must run first, because it creates the grid every
 * other method reads.
 */
using Assets.Game.Scripts.Helpers;
using System.Collections.Generic;
using UnityEngine;

public class BuildingManager : ManagerBase, ISaveable
{
    /// <summary>
    /// Holds a BuildingInfo for every in-range (row, col) once Initialize has run, so in-range
    /// lookups always succeed; coordinates that may be off-grid are checked with ContainsKey.
    /// </summary>
    private Dictionary<Pair<int, int>, BuildingInfo> grid;

    /// <summary>
    /// Coordinates run from -3 to 3 on each axis, giving 49 cells.
    /// </summary>
    private const int GRID_SIZE = 3;
    private const float OFFSET_ROW = 5;
    private const float OFFSET_COL = 5;
    /// <summary>
    /// Adds one unit of spacing on each nonzero axis, so every cell outside the centre row and
    /// column is pushed further from the origin; see GetPosition for numbers.
    /// </summary>
    private const float OFFSET_ROW_GLOBAL = 1;
    private const float OFFSET_COL_GLOBAL = 1;

    private const int EXCLUDE_ROW = 1;
    private const int EXCLUDE_COL = 1;

    /// <summary>
    /// dx and dy are paired by index and give the four orthogonal neighbours (-1,0), (0,1), (1,0)
    /// and (0,-1); diagonal cells are never opened.
    /// </summary>
    private int[] dx = new int[] { -1, 0, 1, 0 };
    private int[] dy = new int[] { 0, 1, 0, -1 };

    private bool[,] visibleSites;

    /// <summary>
    /// While this is false, EnsureSiteIsValid removes every placeholder, even on cells that are
    /// available.
    /// </summary>
    public bool ShowBuildingSites { get; set; }

    public override void Initialize()
    {
        ShowBuildingSites = true;

        grid = new Dictionary<Pair<int, int>, BuildingInfo>();

        for (int row = -GRID_SIZE; row <= GRID_SIZE; row++)
        {
            for (int col = -GRID_SIZE; col <= GRID_SIZE; col++)
            {
                BuildingInfo buildingInfo = new BuildingInfo();

                buildingInfo.Row = row;
                buildingInfo.Col = col;
                buildingInfo.Entity = null;
                buildingInfo.SiteEntity = null;
                // Every cell starts unavailable; a cell becomes available only through
                // RefreshSites, once a live building stands next to it.
                buildingInfo.MakeSiteAvailable(false);

                grid.Add(new Pair<int, int>(row, col), buildingInfo);
            }
        }
    }

    public void SelectNearestVisibleEmptySite()
    {
        // Placeholders may have been removed by an earlier hide, so the refresh recreates them;
        // without it SiteEntity would be null and the search would find nothing.
        ShowBuildingSites = true;
        RefreshSites();

        Entity entity = null;
        if (TryGetNearestEmptySiteEntity(out entity))
        {
            // Nothing is sent when no visible empty site exists.
            Context.Me.EventManager.SendEvent(EventId.EntitySelected, entity);
        }
    }

    /// <summary>
    /// Picks the visible empty site nearest the grid centre; ties keep the first found in row-major
    /// order.
    /// </summary>
    public bool TryGetNearestEmptySiteEntity(out Entity entity)
    {
        bool status = false;
        entity = null;

        // Find closest empty site from construction site
        BuildingInfo buildingInfo = null;
        float minDist = float.MaxValue;
        for (int row = -GRID_SIZE; row <= GRID_SIZE; row++)
        {
            for (int col = -GRID_SIZE; col <= GRID_SIZE; col++)
            {
                Pair<int, int> pair = new Pair<int, int>(row, col);
                BuildingInfo info = grid[pair];
                if (info.IsEmptySiteAndVisible())
                {
                    // Distance is measured from the world origin. For example, cell (0,-1) sits at
                    // (0,0,-6) and gives 6, while cell (1,1) sits at (6,0,6) and gives about 8.49.
                    // The strict comparison keeps the earlier cell on a tie.
                    float dist = info.GetPosition().magnitude;
                    if (dist < minDist)
                    {
                        minDist = dist;
                        buildingInfo = info;
                    }
                }
            }
        }

        if (buildingInfo != null)
        {
            entity = buildingInfo.SiteEntity;
            status = true;
        }
        return status;
    }

    public override void RegisterEvents()
    {
        base.RegisterEvents();
        Context.Me.EventManager.RegisterObserver(EventId.GameStarted, OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.UIBuildingCreateButtonClicked, OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.EntityDied, OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.GroundTapped, OnEvent);
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        switch (eventId)
        {
            case EventId.GameStarted:
                {
                    // BoolValue says whether a saved game is being resumed.
                    OnGameStarted(args.BoolValue);
                    break;
                }
            case EventId.UIBuildingCreateButtonClicked:
                {
                    OnBuildingCreateButtonClicked(args);
                    break;
                }
            case EventId.EntityDied:
                {
                    OnBuildingDestroyed(args);
                    break;
                }
            case EventId.GroundTapped:
                {
                    HideBuildingSites();
                    break;
                }
        }
    }

    /// <summary>
    /// Clears ShowBuildingSites and rebuilds, so the placeholders are removed.
    /// </summary>
    private void HideBuildingSites()
    {
        // The guard skips a full refresh when the placeholders are already hidden.
        if (ShowBuildingSites)
        {
            ShowBuildingSites = false;
            RefreshSites();
        }
    }

    private void OnBuildingCreateButtonClicked(GameEvent args)
    {
        // The clicked entity's BuildingComponent supplies the target cell; placeholders get their
        // row and column from CreateSitesAndEnsureValid.
        Entity creator = args.Entity;
        if (creator == null)
        {
            return;
        }
        // The placeholders are hidden before the cost check, so they disappear even when nothing
        // gets built.
        HideBuildingSites();
        
        EntityVO entityVO = BaseVO.GetVO<EntityVO>(args.StringValue);
        // The cost is checked before building and consumed only after a building entity came back.
        if (Context.Me.ResourceManager.IsCostAffordable(entityVO.CostId))
        {
            Entity newBuilding;
            var building = creator.Get<BuildingComponent>();
            if (TryCreateBuildingHelper(args.StringValue, building.Row, building.Col, out newBuilding) && newBuilding != null)
            {
                Context.Me.ResourceManager.TryConsumingCost(entityVO.CostId, newBuilding);
            }
        }
    }

    private bool TryCreateBuildingHelper(string buildingType, int row, int col, out Entity buildingEntity)
    {
        bool result = false;
        buildingEntity = null;

        var pair = new Pair<int, int>(row, col);
        if (grid.ContainsKey(pair))
        {
            var info = grid[pair];
            // RefreshSites is passed as a callback, so the new building's neighbours open up as
            // soon as it is placed.
            buildingEntity = info.CreateBuilding(buildingType, RefreshSites);
            result = true;
        }
        else
        {
            Debug.LogErrorFormat("Building site not found at {0}:{1}", row, col);
        }
        return result;
    }

    private void OnBuildingDestroyed(GameEvent args)
    {
        Entity building = args.Entity;
        var buildingComponent = building.Get<BuildingComponent>();
        // Placeholders, entities without a BuildingComponent and enemy-team buildings don't touch
        // the grid.
        if (buildingComponent == null || buildingComponent.BuildingType == BuildingType.EmptySite || building.TeamId == TeamID.Enemy)
        {
            return;
        }

        Pair<int, int> pair = new Pair<int, int>(buildingComponent.Row, buildingComponent.Col);
        if (grid.ContainsKey(pair))
        {
            var info = grid[pair];
            // After the refresh below, this cell can reappear as a site if a live neighbour
            // remains, and neighbours that no other building borders lose their availability.
            info.Entity = null;
        }
        else
        {
            Debug.LogErrorFormat("Building site not found at {0}:{1}", buildingComponent.Row, buildingComponent.Col);
        }
        RefreshSites();
    }

    private void OnGameStarted(bool isSavedGame)
    {
        var pair = new Pair<int, int>(0, 0);
        var info = grid[pair];
        // The town centre is spawned at (0,0) even for a saved game; Load then reuses it instead
        // of creating a second one.
        info.CreateBuilding("bldTownCenter", RefreshSites);

        if (!isSavedGame)
        {
            pair = new Pair<int, int>(0, -1);
            info = grid[pair];
            // Only new games get the starting tower; a saved game restores its buildings through
            // Load.
            info.CreateBuilding("bldArcherTower", RefreshSites);
        }
    }
    
    private void RefreshSites()
    {
        // Availability must be settled first, because the placeholder pass reads IsSiteAvailable.
        MakeAdjacentSitesVisible();
        CreateSitesAndEnsureValid();
    }

    private void MakeAdjacentSitesVisible()
    {
        // First pass: every empty cell is reset to unavailable, so cells whose last neighbour died
        // are closed before the reopening pass below.
        foreach (var keyValue in grid)
        {
            var info = keyValue.Value;
            if (!EntityUtils.IsValidAndAlive(info.Entity))
            {
                info.MakeSiteAvailable(false);
            }
        }

        for (int row = -GRID_SIZE; row <= GRID_SIZE; row++)
        {
            for (int col = -GRID_SIZE; col <= GRID_SIZE; col++)
            {
                var pair = new Pair<int, int>(row, col);
                var info = grid[pair];
                if (EntityUtils.IsValidAndAlive(info.Entity))
                {
                    // For example, a live building at (0,0) opens (-1,0), (0,1), (1,0) and (0,-1).
                    // Neighbours off the grid, such as (-4,col) from row -3, fail ContainsKey and
                    // are skipped.
                    for (int i = 0; i <= 3; i++)
                    {
                        var neighbourPair = new Pair<int, int>(row + dx[i], col + dy[i]);
                        if (grid.ContainsKey(neighbourPair))
                        {
                            var neighbourInfo = grid[neighbourPair];
                            if (!EntityUtils.IsValidAndAlive(neighbourInfo.Entity))
                            {
                                neighbourInfo.MakeSiteAvailable(true);
                            }
                        }
                    }
                }
            }
        }
    }

    private void CreateSitesAndEnsureValid()
    {
        foreach (var keyValue in grid)
        {
            var info = keyValue.Value;
            // A placeholder is spawned only for an available cell that lacks a live one, so
            // repeated refreshes don't duplicate placeholders.
            if (info.IsSiteAvailable && !EntityUtils.IsValidAndAlive(info.SiteEntity))
            {
                var entity = Context.Me.SpawnManager.SpawnBuilding("bldBuildingSite", info.GetPosition(), 0f, true);
                var building = entity.Get<BuildingComponent>();
                // Storing the grid position on the placeholder lets the create-button handler map
                // a click back to this cell.
                building.SetGridPosition(info.Row, info.Col);
                info.SiteEntity = entity;
            }
            // This runs for every cell after any spawn. When ShowBuildingSites is false, a
            // placeholder spawned in this same pass is removed again at once.
            info.EnsureSiteIsValid();
        }
    }

    public override void Destroy()
    {
        // Only Initialize rebuilds the grid after this.
        grid.Clear();
    }
    
    /// <summary>
    /// Each record is row, col, type id and health, then a hasWorker flag. If that flag is set, an
    /// alive flag follows, and if that is set too, the worker's position and type id. The order
    /// must match Save.
    /// </summary>
    public void Load(ES2Reader reader)
    {
        int buildingCount = reader.Read<int>();
        Debug.LogFormat("Read building count: {0}", buildingCount);

        for (int i = 0; i < buildingCount; i++)
        {
            int row = reader.Read<int>();
            int col = reader.Read<int>();
            string typeId = reader.Read<string>();
            float hp = reader.Read<float>();

            Entity building = null;
            // The town centre already exists from OnGameStarted, so its record is applied to that
            // entity instead of spawning a new one.
            bool isTownCenter = (row == 0 && col == 0);

            // Special handling of Town Center
            if (isTownCenter)
            {
                var pair = new Pair<int, int>(row, col);
                if (grid.ContainsKey(pair))
                {
                    var info = grid[pair];
                    if (EntityUtils.IsValidAndAlive(info.Entity))
                    {
                        building = info.Entity;
                    }
                }
            }

            // Need to create the actual building in game
            if (isTownCenter || TryCreateBuildingHelper(typeId, row, col, out building))
            {
                if (building != null)
                {
                    var healthComponent = building.Get<HealthComponent>();
                    healthComponent.SetCurHealth(hp);
                }

                // hasWorker records whether the building has a BuildingResourceComponent; the next
                // flag records whether a worker was alive.
                bool hasWorker = reader.Read<bool>();
                if (hasWorker)
                {
                    bool isValid = reader.Read<bool>();

                    if (isValid)
                    {
                        var position = reader.Read<Vector3>();
                        var workerTypeId = reader.Read<string>();

                        // Create worker unit and put under pool
                        Context.Me.EventManager.SendEvent(EventId.SaveGameLoadWorkerNeeded, building, workerTypeId);

                        // Set current position
                        var buildingResourceComponent = building.Get<BuildingResourceComponent>();
                        // The worker is created by whichever listener handles
                        // SaveGameLoadWorkerNeeded; this check confirms one was attached before
                        // moving it to the saved position.
                        if (buildingResourceComponent.HasWorker())
                        {
                            buildingResourceComponent.Worker.GO.transform.position = position;
                        }
                        else
                        {
                            Debug.LogErrorFormat("BuildingManager->Load: Failed to load worker.");
                        }
                    }
                    
                }
            }
            else
            {
                Debug.LogErrorFormat("BuildingManager->Load: Couldn't load building ({0}) at row: {1}, col: {2}", typeId, row, col);
            }
        }
    }

    /// <summary>
    /// The count is written first because Load needs it before the records; both passes use the
    /// same liveness test, so the count matches the records written.
    /// </summary>
    public void Save(ES2Writer writer)
    {
        int buildingCount = 0;

        foreach (var keyValue in grid)
        {
            var info = keyValue.Value;
            if (EntityUtils.IsValidAndAlive(info.Entity))
            {
                buildingCount++;
            }
        }

        writer.Write<int>(buildingCount);
        Debug.LogFormat("Write building count: {0}", buildingCount);

        foreach (var keyValue in grid)
        {
            var info = keyValue.Value;
            if (EntityUtils.IsValidAndAlive(info.Entity))
            {
                var building = info.Entity;
                writer.Write<int>(info.Row);
                writer.Write<int>(info.Col);
                writer.Write<string>(building.TypeId);
                writer.Write<float>(building.Get<HealthComponent>().CurHealth);

                // This flag means "has a resource component", not "has a worker"; the alive flag
                // below carries whether a worker exists.
                bool hasWorker = building.Has<BuildingResourceComponent>();
                writer.Write<bool>(hasWorker);
                if (hasWorker)
                {
                    var buildingResourceComponent = building.Get<BuildingResourceComponent>();
                    bool hasWorkerAlive = buildingResourceComponent.HasWorker();
                    writer.Write<bool>(hasWorkerAlive);
                    if (hasWorkerAlive)
                    {
                        writer.Write<Vector3>(buildingResourceComponent.Worker.Position);
                        writer.Write<string>(buildingResourceComponent.Worker.TypeId);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holds the state of one grid cell: its coordinates, the live building entity and the
    /// placeholder entity.
    /// </summary>
    private class BuildingInfo
    {
        public Entity Entity { get; set; }
        public Entity SiteEntity { get; set; }
        public bool IsSiteAvailable { get; private set; }
        public int Row { get; set; }
        public int Col { get; set; }

        public BuildingInfo()
        {
        }

        public Vector3 GetPosition()
        {
            // For example, Row 2 gives 2×5+1 = 11, Row -1 gives -5-1 = -6 and Row 0 gives 0. Row
            // maps to world x and Col to world z.
            float offsetRow = Row * OFFSET_ROW + (Row != 0 ? (Mathf.Sign(Row) * OFFSET_ROW_GLOBAL) : 0);
            float offsetCol = Col * OFFSET_COL + (Col != 0 ? (Mathf.Sign(Col) * OFFSET_COL_GLOBAL) : 0);
            return new Vector3(offsetRow, 0, offsetCol);
        }

        public Entity CreateBuilding(string uid, System.Action refreshSites)
        {
            Entity = Context.Me.SpawnManager.SpawnBuilding(uid, GetPosition(), 0, false);
            var building = Entity.Get<BuildingComponent>();
            building.SetGridPosition(Row, Col);
            // The cell is marked unavailable and its own placeholder removed before the refresh
            // callback runs.
            IsSiteAvailable = false;
            EnsureSiteIsValid();
            refreshSites();
            // BuildingCreated is sent after the refresh, so listeners see the updated sites.
            Context.Me.EventManager.SendEvent(EventId.BuildingCreated, Entity);

            return Entity;
        }

        public bool IsEmptySiteAndVisible()
        {
            return (!EntityUtils.IsValidAndAlive(Entity) && (SiteEntity != null) && IsSiteAvailable);
        }

        public void MakeSiteAvailable(bool visible)
        {
            // An occupied cell can never be made available, whatever is passed in.
            if (visible && !EntityUtils.IsValidAndAlive(Entity))
            {
                IsSiteAvailable = visible;
            }
            else
            {
                IsSiteAvailable = false;
            }
        }

        public void EnsureSiteIsValid()
        {
            // The show flag is read from Context.Me.BuildingManager, the shared manager instance.
            if (!IsSiteAvailable || !Context.Me.BuildingManager.ShowBuildingSites)
            {
                if (SiteEntity != null)
                {
                    SiteEntity.Deactivate();
                    SiteEntity = null;
                }
            }
        }
    }
}
