// Stand-in for UnityEngine.Resources: text files and prefab files from the game's Resources folder; blank placeholders for missing art, sound and prefabs.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>();
        private static readonly Dictionary<string, string> Files = new Dictionary<string, string>();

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
            string file = FindFile(path);
            Type type = systemTypeInstance ?? GuessType(path, file);
            string key = type.Name + ":" + path;
            if (Loaded.TryGetValue(key, out Object found))
                return found;
            Object asset = null;
            // Unlike Unity, whose Load gives null for a missing asset, here a missing prefab gives
            // a placeholder and other missing asset types a blank object.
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
            // This looks in the game's Resources folder; Unity takes built-in resources from its
            // own set.
            return Load(path, type);
        }

        /// <summary>The file of that path (any extension), or null; each path is looked up on disk once.</summary>
        private static string FindFile(string path)
        {
            if (Files.TryGetValue(path, out string known))
                return known;
            string file = null;
            string dir = Path.Combine(Folder, Path.GetDirectoryName(path) ?? string.Empty);
            if (Directory.Exists(dir))
            {
                foreach (string f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
                {
                    if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
                    {
                        file = f;
                        break;
                    }
                }
            }
            return Files[path] = file;
        }

        /// <summary>An untyped load of a missing asset is taken as a prefab, a sound or a font by its top folder.</summary>
        private static Type GuessType(string path, string file)
        {
            string top = path.Split('/')[0].ToLowerInvariant();
            if (top == "sounds" || top == "music")
                return typeof(AudioClip);
            if (top == "fonts")
                return typeof(Font);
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
