// Stands in for Unity's assets and their loading: Sprite, Material, AudioClip, TextAsset, Resources
// (data files beside the running assembly, prefabs the player registers) and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class Sprite : Object { }

    public sealed class AudioClip : Object
    {
        /// <summary>
        /// Always 0 here; Unity gives the clip's length in seconds.
        /// </summary>
        public float length => 0;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        internal Material() { }
        public Material(Material source)
        {
            name = source.name;
            m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
        }
        public Vector2 GetTextureOffset(string name) => m_Offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
        public void SetTextureOffset(string name, Vector2 value) => m_Offsets[name] = value;
    }

    public sealed class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

        internal static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(GameObject));

        /// <summary>
        /// Unity returns null for a path with no asset. Here only a missing text file gives null:
        /// an unregistered prefab path yields a new empty prefab, a ScriptableObject is created
        /// even without its JSON file, and any other type gets a blank object of that type.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            if (typeof(Component).IsAssignableFrom(type)) return ((GameObject)Load(path, typeof(GameObject))).GetComponent(type);
            if (type == typeof(GameObject) && prefabs.TryGetValue(path, out var prefab)) return prefab;
            if (cache.TryGetValue((path, type), out var cached)) return cached;
            var name = path.Substring(path.LastIndexOf('/') + 1);
            Object asset;
            if (type == typeof(GameObject))
            {
                var go = new GameObject(name);
                Host.MakePrefab(go);
                asset = go;
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                asset = ScriptableObject.CreateInstance(type);
                asset.name = name;
                var file = Path.Combine(Root, path + ".json");
                if (File.Exists(file)) JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
            }
            else if (type == typeof(TextAsset))
            {
                var file = Directory.Exists(Path.GetDirectoryName(Path.Combine(Root, path)))
                    ? Directory.GetFiles(Path.GetDirectoryName(Path.Combine(Root, path)), name + ".*").FirstOrDefault()
                    : null;
                if (file == null) return null;
                asset = new TextAsset { name = name, text = File.ReadAllText(file) };
            }
            else
            {
                asset = Blank(type, name);
            }
            cache[(path, type)] = asset;
            return asset;
        }

        internal static Object Blank(Type type, string name)
        {
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        /// <summary>
        /// Only registered prefabs are returned, sorted by path, where Unity's LoadAll also returns
        /// sprites, clips and other assets at that path.
        /// </summary>
        public static Object[] LoadAll(string path) =>
            prefabs.Where(p => p.Key.StartsWith(path.TrimEnd('/') + "/")).OrderBy(p => p.Key).Select(p => (Object)p.Value).ToArray();

        public static T[] FindObjectsOfTypeAll<T>() where T : Object =>
            Host.SceneObjects().SelectMany(g => g.Found<T>()).ToArray();
    }

    public static class JsonUtility
    {
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using var doc = JsonDocument.Parse(json);
            Fill(objectToOverwrite, doc.RootElement);
        }

        static void Fill(object target, JsonElement json)
        {
            foreach (var f in Host.SerializedFields(target.GetType()))
                if (json.TryGetProperty(f.Name, out var value))
                    f.SetValue(target, Read(f.FieldType, value, f.GetValue(target)));
        }

        static object Read(Type type, JsonElement json, object current)
        {
            if (json.ValueKind == JsonValueKind.Null) return null;
            if (typeof(Object).IsAssignableFrom(type)) return Resources.Load(json.GetString(), type);
            if (type == typeof(string)) return json.GetString();
            if (type.IsEnum) return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString()) : Enum.ToObject(type, json.GetInt64());
            if (type.IsPrimitive) return Convert.ChangeType(json.ValueKind == JsonValueKind.True || json.ValueKind == JsonValueKind.False
                ? json.GetBoolean() : (object)json.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
            if (type.IsArray)
            {
                var items = json.EnumerateArray().Select(e => Read(type.GetElementType(), e, null)).ToArray();
                var array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (var i = 0; i < items.Length; i++) array.SetValue(items[i], i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var e in json.EnumerateArray()) list.Add(Read(type.GetGenericArguments()[0], e, null));
                return list;
            }
            // As Unity's serializer, a class without a parameterless constructor is made without one.
            var obj = current ?? (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type));
            Fill(obj, json);
            return obj;
        }
    }
}
