// Stand-in's own: placeholder GameObjects stand for prefabs and scene objects that are not written; they answer every lookup.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        /// <summary>How many items an unset list or array field of Unity objects gets; one of other values is left empty, as a prefab's list is never null.</summary>
        internal const int ListLength = 30;

        private static readonly Stack<Type> Filling = new Stack<Type>();

        internal static GameObject Make(string name, bool isAsset)
        {
            GameObject go = new GameObject(name, isAsset);
            go._isPlaceholder = true;
            return go;
        }

        internal static GameObject MakeChild(GameObject parent, string name)
        {
            GameObject child = Make(name, parent._isAsset);
            if (parent.transform is RectTransform)
                child.ReplaceTransform(new RectTransform());
            child.transform.AttachTo(parent.transform);
            return child;
        }

        /// <summary>Fills the unset serialized fields of a component added to a placeholder.</summary>
        internal static void Fill(Component component)
        {
            Type type = component.GetType();
            // A placeholder's renderer draws the prefab's own art: a blank sprite named after the prefab.
            if (component is SpriteRenderer renderer && renderer.sprite == null)
                renderer.sprite = (Sprite)Resources.Blank(typeof(Sprite), component.gameObject.name.Replace("(Clone)", string.Empty));
            if (type.Assembly == typeof(Object).Assembly || Filling.Contains(type))
                return;
            Filling.Push(type);
            try
            {
                foreach (FieldInfo f in Object.SerializedFields(type))
                {
                    object value = f.GetValue(component);
                    object made = Make(component.gameObject, f.FieldType, f.Name, value);
                    if (made != null)
                        f.SetValue(component, made);
                }
            }
            finally
            {
                Filling.Pop();
            }
        }

        private static object Make(GameObject owner, Type type, string name, object current)
        {
            if (type.IsArray)
            {
                Type item = type.GetElementType();
                if (!CanMake(item))
                    return current == null ? Array.CreateInstance(item, 0) : null;
                if (current is Array a && a.Length > 0)
                    return null;
                Array array = Array.CreateInstance(item, ListLength);
                for (int i = 0; i < ListLength; i++)
                    array.SetValue(MakeOne(owner, item, name + i), i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type item = type.GetGenericArguments()[0];
                if (!CanMake(item))
                    return current == null ? Activator.CreateInstance(type) : null;
                if (current is IList l && l.Count > 0)
                    return null;
                IList list = (IList)Activator.CreateInstance(type);
                for (int i = 0; i < ListLength; i++)
                    list.Add(MakeOne(owner, item, name + i));
                return list;
            }
            if (current is Object o && o)
                return null;
            return CanMake(type) ? MakeOne(owner, type, name) : null;
        }

        private static bool CanMake(Type type)
        {
            if (!typeof(Object).IsAssignableFrom(type) || Filling.Contains(type))
                return false;
            if (type == typeof(GameObject) || Resources.IsAssetType(type))
                return true;
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract;
        }

        private static object MakeOne(GameObject owner, Type type, string name)
        {
            if (Resources.IsAssetType(type))
                return Resources.Blank(type, name);
            Transform existing = owner.transform.FindExisting(name);
            GameObject child = existing != null ? existing.gameObject : MakeChild(owner, name);
            if (type == typeof(GameObject))
                return child;
            return child.GetComponent(type) ?? child.AddComponent(type);
        }
    }
}
