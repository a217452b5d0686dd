using UnityEngine;

/// <summary>
/// The entity's model: its row's prefab, made once under the entity's object.
/// </summary>
public class ViewComponent : EntityComponentBase
{
    public ViewComponent() { }

    public GameObject ViewGO { get; private set; }

    public void SetView(EntityVO vo)
    {
        if (ViewGO != null)
        {
            return;
        }

        ViewGO = GameObject.Instantiate(Context.Me.AssetManager.GetPrefab("Prefabs/Entities/", vo.Prefab));
        ViewGO.transform.parent = Entity.GO.transform;
        ViewGO.transform.localPosition = Vector3.zero;
    }
}
