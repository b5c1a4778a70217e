// Stand-in for UnityEngine.Resources: text files and prefab files from the game's Resources folder; blank placeholders for missing art, sound and prefabs.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>();

        public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path)
        {
            return Load(path, null);
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? GuessType(path);
            string key = type.Name + ":" + path;
            if (Loaded.TryGetValue(key, out Object found))
                return found;
            Object asset = null;
            string file = FindFile(path);
            if (file != null && file.EndsWith(".prefab") && (type == typeof(GameObject) || type == typeof(Object)))
                asset = Prefabs.Load(Path.GetFileName(path), File.ReadAllLines(file));
            else if (file != null && (type == typeof(TextAsset) || type == typeof(Object) || systemTypeInstance == null))
                asset = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
            else if (type == typeof(GameObject) || type == typeof(Object))
                asset = Placeholders.Make(Path.GetFileName(path), true);
            else if (IsAssetType(type) && type != typeof(TextAsset))
                asset = Blank(type, Path.GetFileName(path));
            Loaded[key] = asset;
            return asset;
        }

        public static Object GetBuiltinResource(Type type, string path)
        {
            return Load(path, type);
        }

        private static string FindFile(string path)
        {
            string dir = Path.Combine(Folder, Path.GetDirectoryName(path) ?? string.Empty);
            if (!Directory.Exists(dir))
                return null;
            foreach (string f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
                    return f;
            }
            return null;
        }

        /// <summary>An untyped load of a missing asset is taken as a prefab, a sound or a font by its top folder.</summary>
        private static Type GuessType(string path)
        {
            string top = path.Split('/')[0].ToLowerInvariant();
            if (top == "sounds" || top == "music")
                return typeof(AudioClip);
            if (top == "fonts")
                return typeof(Font);
            string file = FindFile(path);
            return file != null && !file.EndsWith(".prefab") ? typeof(TextAsset) : typeof(GameObject);
        }

        internal static bool IsAssetType(Type type)
        {
            return typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject) && !type.IsAbstract && type != typeof(Object);
        }

        internal static Object Blank(Type type, string name)
        {
            Object asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
    }
}
