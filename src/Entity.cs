using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A game object with components. Entities are pooled by SpawnManager: Deactivate hides one until
/// it is spawned again with the same uid.
/// </summary>
public class Entity
{
    private List<EntityComponentBase> components = new List<EntityComponentBase>();

    public Entity(string typeId)
    {
        TypeId = typeId;
        GO = new GameObject(typeId);
        GO.SetActive(false);
        GO.AddComponent<EntityRef>().Entity = this;
        AudioSource = GO.AddComponent<AudioSource>();
    }

    public string TypeId { get; private set; }
    public TeamID TeamId { get; set; }
    public GameObject GO { get; private set; }
    public AudioSource AudioSource { get; private set; }
    public bool IsActive { get; private set; }

    public Vector3 Position
    {
        get { return GO.transform.position; }
    }

    public List<EntityComponentBase> Components
    {
        get { return components; }
    }

    #region Components
    public T Add<T>() where T : EntityComponentBase, new()
    {
        T component = new T();
        component.Entity = this;
        components.Add(component);
        return component;
    }

    /// <summary>
    /// Null when the entity has no such component.
    /// </summary>
    public T Get<T>() where T : EntityComponentBase
    {
        for (int i = 0; i < components.Count; i++)
        {
            T component = components[i] as T;
            if (component != null)
            {
                return component;
            }
        }
        return null;
    }

    public bool Has<T>() where T : EntityComponentBase
    {
        return Get<T>() != null;
    }
    #endregion

    #region Lifecycle
    public void Activate()
    {
        IsActive = true;
        GO.SetActive(true);
    }

    public void Deactivate()
    {
        IsActive = false;
        GO.SetActive(false);
    }

    public void DoUpdate(float dt)
    {
        for (int i = 0; i < components.Count && IsActive; i++)
        {
            components[i].DoUpdate(dt);
        }
    }

    /// <summary>
    /// Removes the entity for good: its components let go of their events and its object leaves
    /// the scene.
    /// </summary>
    public void Destroy()
    {
        foreach (EntityComponentBase component in components)
        {
            component.Destroy();
            component.UnregisterEvents();
        }
        Deactivate();
        GameObject.DestroyImmediate(GO);
    }
    #endregion
}
