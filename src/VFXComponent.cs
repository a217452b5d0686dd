/*
 * Shows a VFX prefab under its entity and deactivates the entity once the effect's duration has
 * passed. Setup reads the VfxVO row, creates the view only the first time, and reparents it at
 * zero offset. DoUpdate adds up time only while the entity is active.
 */
using UnityEngine;
using DordeVo;

public class VFXComponent : EntityComponentBase
{
    public VFXComponent() { }
    public float LifeDuration { get; set; }
    public GameObject ViewGO { get; private set; }

    private float durationTimer;

    public override void Initialize()
    {
        durationTimer = 0.0f;
    }

    public override void DoUpdate(float dt)
    {
        if (!Entity.IsActive)
        {
            return;
        }

        durationTimer += dt;
        if (durationTimer > LifeDuration)
        {
            // The timer resets before deactivating, so a later activation counts from zero again.
            durationTimer = 0.0f;
            Entity.Deactivate();
        }
    }

    public void Setup(string uid)
    {
        VfxVO vo = BaseVO.GetVO<VfxVO>(uid);

        // create view
        if (ViewGO == null)
        {
            // create
            GameObject prefab = Context.Me.AssetManager.GetPrefab("Prefabs/VFX/", vo.Prefab);
            ViewGO = GameObject.Instantiate(prefab);
            ViewGO.name = vo.Id;
        }

        LifeDuration = vo.Duration;

        ViewGO.transform.parent = Entity.GO.transform;
        ViewGO.transform.localPosition = Vector3.zero;
        ViewGO.transform.localRotation = Quaternion.identity;
    }
}
