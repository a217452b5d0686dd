// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>Builds a scene copy of a prefab loaded through Resources.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            // Any original that is not a GameObject fails the cast here; Unity clones components
            // and other objects too.
            return Prefab.Build(((GameObject)(Object)original).prefabJson, null) as T;
        }

        /// <summary>
        /// Only a GameObject is removed, and its descendants stay in the scene list; Unity also
        /// destroys a passed component, and the whole hierarchy under a GameObject.
        /// </summary>
        public static void DestroyImmediate(Object obj)
        {
            var go = obj as GameObject;
            if (go != null)
            {
                go.SetActive(false);
                go.transform.parent = null;
                Scene.objects.Remove(go);
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal string prefabJson;
        bool active = true;

        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            if (inScene)
            {
                Scene.objects.Add(this);
            }
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            var before = Descendants().Where(g => g.activeInHierarchy).ToList();
            active = value;
            foreach (var go in Descendants())
            {
                bool was = before.Contains(go);
                if (go.activeInHierarchy && !was)
                {
                    foreach (var mb in go.components.OfType<MonoBehaviour>().ToList()) mb.Activate();
                }
                else if (!go.activeInHierarchy && was)
                {
                    foreach (var mb in go.components.OfType<MonoBehaviour>().ToList()) mb.Deactivate();
                }
            }
        }

        internal IEnumerable<GameObject> Descendants()
        {
            yield return this;
            foreach (var child in transform.children.ToList())
            {
                foreach (var go in child.gameObject.Descendants()) yield return go;
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            var mb = component as MonoBehaviour;
            if (mb != null && activeInHierarchy && Scene.objects.Contains(Root()))
            {
                mb.Activate();
            }
            return component;
        }

        GameObject Root()
        {
            var t = transform;
            while (t.parent != null) t = t.parent;
            return t.gameObject;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        internal IEnumerable<T> GetComponentsInChildren<T>()
        {
            // Includes inactive objects; Unity's GetComponentsInChildren<T>() skips them unless
            // includeInactive is set.
            return Descendants().SelectMany(g => g.components.OfType<T>());
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting this calls neither OnEnable nor OnDisable; in Unity it does.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    /// <summary>Script base: the engine calls Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable and the application callbacks by name.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Player.Call(this, "Awake");
            }
            Player.Call(this, "OnEnable");
        }

        internal void Deactivate()
        {
            Player.Call(this, "OnDisable");
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 pos = position;
                Quaternion rot = rotation;
                if (parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null) value.children.Add(this);
                position = pos;
                rotation = rot;
            }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
            set { localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir, Vector3.up);
        }

        public void Translate(Vector3 translation)
        {
            position = position + rotation * translation;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float height { get; set; }
        public float stepOffset { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    /// <summary>Every object of the running scene; roots are those without a parent.</summary>
    internal static class Scene
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();

        internal static IEnumerable<GameObject> Roots()
        {
            return objects.Where(g => g.transform.parent == null).ToList();
        }
    }
}
