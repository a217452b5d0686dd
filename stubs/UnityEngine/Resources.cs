// Stand-in for the Unity engine: Resources.Load from the Resources/ folder beside the program, and JSON prefabs.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path)
        {
            return Load<Object>(path);
        }

        /// <summary>`.asset` files are graphs, `.prefab` files object trees, `.json` and `.txt` text.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(Root, path);
            if (typeof(NodeCanvas.Framework.Graph).IsAssignableFrom(typeof(T)))
            {
                if (!File.Exists(file + ".asset")) return null;
                var graph = (NodeCanvas.Framework.Graph)Activator.CreateInstance(typeof(T));
                graph.name = Path.GetFileName(path);
                graph.Deserialize(File.ReadAllText(file + ".asset"));
                return graph as T;
            }
            if (File.Exists(file + ".prefab"))
            {
                var prefab = new GameObject(Path.GetFileName(path), false);
                prefab.prefabJson = File.ReadAllText(file + ".prefab");
                return prefab as T;
            }
            foreach (string ext in new[] { ".json", ".txt" })
            {
                if (File.Exists(file + ext))
                {
                    return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file + ext) } as T;
                }
            }
            return null;
        }
    }

    /// <summary>Builds an object tree from a prefab's JSON: name, active, position, components (type and public fields) and children.</summary>
    internal static class Prefab
    {
        internal static GameObject Build(string json, Transform parent)
        {
            using (var doc = JsonDocument.Parse(json))
            {
                var go = Build(doc.RootElement, parent);
                return go;
            }
        }

        static GameObject Build(JsonElement e, Transform parent)
        {
            var go = new GameObject(e.GetProperty("name").GetString());
            bool active = !e.TryGetProperty("active", out var a) || a.GetBoolean();
            go.SetActive(false);
            go.transform.parent = parent;
            if (e.TryGetProperty("position", out var p)) go.transform.localPosition = ToVector3(p);
            if (e.TryGetProperty("components", out var components))
            {
                foreach (var c in components.EnumerateArray())
                {
                    var component = go.AddComponent(FindType(c.GetProperty("type").GetString()));
                    foreach (var field in c.EnumerateObject().Where(f => f.Name != "type"))
                    {
                        SetMember(component, field.Name, field.Value);
                    }
                }
            }
            if (e.TryGetProperty("children", out var children))
            {
                foreach (var child in children.EnumerateArray()) Build(child, go.transform);
            }
            go.SetActive(active);
            return go;
        }

        internal static Vector3 ToVector3(JsonElement e)
        {
            return new Vector3(e[0].GetSingle(), e[1].GetSingle(), e[2].GetSingle());
        }

        static Type FindType(string typeName)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(asm => { try { return asm.GetTypes(); } catch (ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null).ToArray(); } })
                .First(t => (t.Name == typeName || t.FullName == typeName) && typeof(Component).IsAssignableFrom(t));
        }

        static void SetMember(object target, string memberName, JsonElement value)
        {
            var type = target.GetType();
            var field = type.GetField(memberName, BindingFlags.Public | BindingFlags.Instance);
            if (field != null)
            {
                field.SetValue(target, Convert(value, field.FieldType));
                return;
            }
            var property = type.GetProperty(memberName, BindingFlags.Public | BindingFlags.Instance);
            property.SetValue(target, Convert(value, property.PropertyType));
        }

        static object Convert(JsonElement value, Type type)
        {
            if (type == typeof(Vector3)) return ToVector3(value);
            if (type.IsEnum) return Enum.Parse(type, value.GetString());
            return value.Deserialize(type);
        }
    }
}
