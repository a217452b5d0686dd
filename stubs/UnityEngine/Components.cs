// Stand-in for the Unity engine: the audio device, Animator, NavMeshAgent, Camera and the remote-config service, plain.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    /// <summary>The audio device: prints each clip it plays.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;

        public void Play()
        {
            Console.WriteLine("[audio] play " + (clip != null ? clip.name : "nothing") + " on " + gameObject.name);
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            Console.WriteLine("[audio] play " + oneShot.name + " on " + gameObject.name);
        }
    }

    public class Animator : Behaviour
    {
        public void SetTrigger(string triggerName)
        {
            Console.WriteLine("[animator] " + gameObject.name + " trigger " + triggerName);
        }
    }

    /// <summary>Top-down: screen point (x, y) looks straight down on world (x, 0, y).</summary>
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                // Picks the first active object with any Camera, where Unity's Camera.main looks
                // for an enabled camera tagged MainCamera.
                var go = Scene.objects.Find(g => g.activeInHierarchy && g.GetComponent<Camera>() != null);
                return go != null ? go.GetComponent<Camera>() : null;
            }
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            // Ignores this camera's transform and projection, unlike Unity, which casts from the
            // camera through the point.
            return new Ray(new Vector3(pos.x, 100f, pos.y), Vector3.down);
        }
    }

    /// <summary>The remote-config service: values come from remote_settings.json in persistentDataPath when that file exists.</summary>
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        public static event UpdatedEventHandler Updated;

        static Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();

        /// <summary>
        /// Reads a local file and fires Updated only when it exists, where Unity fetches settings
        /// from its remote service.
        /// </summary>
        public static void ForceUpdate()
        {
            string file = Path.Combine(Application.persistentDataPath, "remote_settings.json");
            if (!File.Exists(file)) return;
            values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file));
            if (Updated != null) Updated();
        }

        public static int GetInt(string key, int defaultValue)
        {
            JsonElement v;
            return values.TryGetValue(key, out v) ? v.GetInt32() : defaultValue;
        }

        public static bool GetBool(string key, bool defaultValue)
        {
            JsonElement v;
            return values.TryGetValue(key, out v) ? v.GetBoolean() : defaultValue;
        }
    }
}

namespace UnityEngine.AI
{
    /// <summary>Walks its transform straight to its destination at its speed each frame, on the flat level's ground (y = 0).</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;
        public Vector3 destination { get; set; }

        /// <summary>
        /// Goes straight at the destination, with no path, obstacles, acceleration or stopping
        /// distance, unlike a Unity NavMeshAgent, which follows the NavMesh.
        /// </summary>
        internal void Tick(float dt)
        {
            if (!enabled) return;
            Vector3 diff = destination - transform.position;
            diff.y = 0f;
            float step = speed * dt;
            if (diff.magnitude <= step)
            {
                transform.position = new Vector3(destination.x, 0f, destination.z);
                return;
            }
            transform.rotation = Quaternion.LookRotation(diff, Vector3.up);
            Vector3 next = transform.position + diff.normalized * step;
            transform.position = new Vector3(next.x, 0f, next.z);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (var l in listeners.ToArray()) l();
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var l in listeners.ToArray()) l(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    using System.Linq;
    using UnityEngine.Events;

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        bool on;

        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }

        public void SetIsOnWithoutNotify(bool value)
        {
            on = value;
        }
    }

    /// <summary>Its toggles are the ones below it.</summary>
    public class ToggleGroup : Behaviour
    {
        public IEnumerable<Toggle> ActiveToggles()
        {
            // Gives the toggles below this object that are on, where Unity's gives the toggles
            // assigned to this group.
            return gameObject.GetComponentsInChildren<Toggle>().Where(t => t.isOn).ToList();
        }
    }

    public class Text : Behaviour
    {
        public string text { get; set; }
    }
}
