// Stand-in's own: a prefab's file (NAME.prefab under Resources) gives the children, components and values the code needs; the rest stays placeholder.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Prefabs
    {
        /// <summary>
        /// One entry a line: "path: Component" puts the component on the child at that path ("." is
        /// the root; "Component#2" a second one of that type), "path: Component.member = value" also
        /// sets its field or property: a text ("\n" a line break), a number, true/false, an enum
        /// member, a vector, a colour (r g b a), a list or an array as values split by spaces, an asset
        /// or prefab by its Resources path, an object of this prefab by "./path" ("./" the root), no
        /// object by "None", as a reference left empty in Unity's inspector.
        /// "path: GameObject.active = false" makes that object start inactive.
        /// "path: EventTrigger.PointerEnter = METHOD" gives the trigger an entry of that type that
        /// sends METHOD to its object, as a persistent call to GameObject.SendMessage does.
        /// "path: Button.onClick = ./TARGET METHOD" gives a UnityEvent member a persistent call that sends
        /// METHOD to the object TARGET of this prefab.
        /// </summary>
        internal static GameObject Load(string name, string[] lines)
        {
            GameObject root = Placeholders.Make(name, true);
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                int colon = line.IndexOf(':');
                if (line.StartsWith("#") || colon < 0)
                    continue;
                string path = line.Substring(0, colon).Trim();
                string entry = line.Substring(colon + 1);
                string value = null;
                int eq = entry.IndexOf('=');
                if (eq >= 0)
                {
                    value = entry.Substring(eq + 1).Trim();
                    entry = entry.Substring(0, eq);
                }
                string[] parts = entry.Trim().Split('.');
                GameObject go = (path == "." ? root.transform : root.transform.Find(path)).gameObject;
                if (parts[0] == "GameObject" && parts.Length > 1 && parts[1] == "active")
                {
                    go.SetActive(bool.Parse(value));
                    continue;
                }
                string[] typeAndIndex = parts[0].Split('#');
                Type type = TypeNamed(typeAndIndex[0]);
                int index = typeAndIndex.Length > 1 ? int.Parse(typeAndIndex[1]) : 1;
                Component c = go.GetComponent(type);
                while (go.GetComponents(type).Length < index)
                    c = go.AddComponent(type);
                if (parts.Length > 1 && c is EventSystems.EventTrigger trigger && Enum.TryParse(parts[1], out EventSystems.EventTriggerType id))
                    trigger.triggers.Add(new EventSystems.EventTrigger.Entry { eventID = id, Message = value });
                else if (parts.Length > 1 && EventNamed(c, parts[1]) is Events.UnityEventBase unityEvent)
                {
                    string[] call = value.Split(' ');
                    unityEvent.Persistent.Add(new System.Collections.Generic.KeyValuePair<GameObject, string>((GameObject)Parse(typeof(GameObject), call[0], c), call[1]));
                }
                else if (parts.Length > 1)
                    Set(c, parts[1], value);
            }
            return root;
        }

        private static readonly System.Collections.Generic.Dictionary<string, Type> Types = new System.Collections.Generic.Dictionary<string, Type>();

        private static Type TypeNamed(string name)
        {
            if (Types.TryGetValue(name, out Type known))
                return known;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(x => x != null).ToArray();
                }
                Type found = types.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
                if (found != null)
                    return Types[name] = found;
            }
            throw new ArgumentException("prefab: no component named " + name);
        }

        /// <summary>The UnityEvent that the member names, or null where it names another kind of member.</summary>
        private static Events.UnityEventBase EventNamed(Component c, string member)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            PropertyInfo p = c.GetType().GetProperty(member, flags);
            if (p != null)
                return typeof(Events.UnityEventBase).IsAssignableFrom(p.PropertyType) ? (Events.UnityEventBase)p.GetValue(c) : null;
            FieldInfo f = c.GetType().GetField(member, flags);
            return f != null && typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType) ? (Events.UnityEventBase)f.GetValue(c) : null;
        }

        private static void Set(Component c, string member, string value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            PropertyInfo p = c.GetType().GetProperty(member, flags);
            if (p != null && p.CanWrite)
            {
                p.SetValue(c, Parse(p.PropertyType, value, c));
                return;
            }
            FieldInfo f = c.GetType().GetField(member, flags);
            if (f == null)
                throw new ArgumentException("prefab: " + c.GetType().Name + " has no member " + member);
            f.SetValue(c, Parse(f.FieldType, value, c));
        }

        private static object Parse(Type type, string value, Component owner)
        {
            if (type == typeof(string))
                return value.Replace("\\n", "\n");
            if (type.IsEnum)
                return Enum.Parse(type, value);
            if (typeof(Object).IsAssignableFrom(type) && value == "None")
                return null;
            if (typeof(Object).IsAssignableFrom(type) && value.StartsWith("./"))
            {
                GameObject inPrefab = owner.transform.root.Find(value.Substring(2)).gameObject;
                return type == typeof(GameObject) ? inPrefab : (object)inPrefab.GetComponent(type);
            }
            if (typeof(Object).IsAssignableFrom(type))
                return Resources.Load(value, type);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
            {
                var list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (string item in value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    list.Add(Parse(type.GetGenericArguments()[0], item, owner));
                return list;
            }
            if (type.IsArray)
            {
                string[] items = value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                Array array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++)
                    array.SetValue(Parse(type.GetElementType(), items[i], owner), i);
                return array;
            }
            if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color))
            {
                float[] n = value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                if (type == typeof(Color))
                    return new Color(n[0], n[1], n[2], n[3]);
                return type == typeof(Vector2) ? (object)new Vector2(n[0], n[1]) : new Vector3(n[0], n[1], n[2]);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
