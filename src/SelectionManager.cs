using UnityEngine;

/// <summary>
/// Turns taps into the selection: a tapped entity is selected, unless a friendly unit is selected
/// and the tapped entity is not friendly, which makes it that unit's target. A ground tap walks the
/// selected friendly unit there, or clears the selection.
/// </summary>
public class SelectionManager : ManagerBase
{
    public SelectionManager() { }

    public Entity SelectedEntity { get; private set; }

    public override void Initialize()
    {
        SelectedEntity = null;
    }

    public override void RegisterEvents()
    {
        ObserveEvent(EventId.EntitySelected);
        ObserveEvent(EventId.GroundTapped);
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        switch (eventId)
        {
            case EventId.EntitySelected:
                OnEntitySelected(args.Entity);
                break;
            case EventId.GroundTapped:
                OnGroundTapped((Vector3)args.Cookie);
                break;
        }
    }

    private bool IsFriendlyUnitSelected()
    {
        return EntityUtils.IsValidAndAlive(SelectedEntity) && SelectedEntity.TeamId == TeamID.Friendly
            && SelectedEntity.Has<CharacterComponent>();
    }

    private void OnEntitySelected(Entity entity)
    {
        if (IsFriendlyUnitSelected() && entity.TeamId != TeamID.Friendly && EntityUtils.IsTargetable(entity))
        {
            SelectedEntity.Get<TargetComponent>().Target = entity;
            return;
        }
        SetSelectedEntity(entity);
    }

    private void OnGroundTapped(Vector3 pos)
    {
        if (IsFriendlyUnitSelected())
        {
            SelectedEntity.Get<TargetComponent>().Target = null;
            SelectedEntity.Get<StanceComponent>().StandGroundAt(pos);
            SelectedEntity.Get<MoveComponent>().StartMovingTo(pos);
            return;
        }
        SetSelectedEntity(null);
    }

    private void SetSelectedEntity(Entity entity)
    {
        SelectedEntity = entity;
        Context.Me.EventManager.SendEvent(EventId.SelectedEntitySet, entity);
    }
}
