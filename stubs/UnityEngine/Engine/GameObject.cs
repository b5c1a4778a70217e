// Stand-in for UnityEngine.GameObject: active state, components, messages and Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _isAsset;
        internal bool _isPlaceholder;
        internal bool _dontDestroy;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components)
                AddComponent(t);
        }

        internal GameObject(string name, bool isAsset)
        {
            this.name = name;
            _isAsset = isAsset;
            _transform = new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            if (!isAsset)
                EngineLoop.Register(this);
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform p = _transform._parent;
                return _activeSelf && (p == null || p.gameObject.activeInHierarchy);
            }
        }

        internal bool IsLive
        {
            get { return !_destroyed && !_isAsset && activeInHierarchy; }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
                return;
            bool before = IsLive;
            _activeSelf = value;
            bool after = IsLive;
            if (before != after)
                EngineLoop.ActiveChanged(this, after);
        }

        /// <summary>
        /// Any string is compared here with no check that the tag is defined, while Unity reports a
        /// tag that is not defined.
        /// </summary>
        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        internal void ReplaceTransform(Transform replacement)
        {
            Transform old = _transform;
            replacement._gameObject = this;
            old.CopyLocalTo(replacement);
            replacement._parent = old._parent;
            replacement._children.AddRange(old._children);
            foreach (Transform child in old._children)
                child._parent = replacement;
            if (old._parent != null)
                old._parent._children[old._parent._children.IndexOf(old)] = replacement;
            _components[_components.IndexOf(old)] = replacement;
            _transform = replacement;
            old._destroyed = true;
        }

        internal Component CreateComponent(Type type)
        {
            if (type == typeof(RectTransform) || type.IsSubclassOf(typeof(RectTransform)))
            {
                if (!(_transform is RectTransform))
                    ReplaceTransform((Transform)Activator.CreateInstance(type, true));
                return _transform;
            }
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.m_Type0) == null)
                    CreateComponent(required.m_Type0);
            }
            Component.Constructing = this;
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            finally
            {
                Component.Constructing = null;
            }
            c._gameObject = this;
            _components.Add(c);
            return c;
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
                return _transform;
            Component c = CreateComponent(componentType);
            if (_isPlaceholder)
                Placeholders.Fill(c);
            if (IsLive && c is MonoBehaviour mb)
                EngineLoop.Wake(mb);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c))
                    return c;
            }
            // Unity's GetComponent only looks and gives null when nothing matches. Here, a
            // placeholder object instead makes and returns any concrete component type it lacks.
            // While Messages.Current is "Start", it also starts the new behaviour at once if that
            // behaviour is awake, enabled and live.
            if (_isPlaceholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                // It stands for a component of the prefab, made before the one whose Start looks
                // it up: Unity starts components in the order they were made, so it starts first.
                Component made = AddComponent(type);
                if (Messages.Current == "Start" && made is MonoBehaviour mb && mb._awoken && mb._enabled && IsLive && !mb._started)
                {
                    mb._started = true;
                    Messages.Lifecycle(mb, "Start");
                }
                return made;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public T[] GetComponents<T>()
        {
            return _components.Where(c => !c._destroyed).OfType<T>().ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return _components.Where(c => !c._destroyed && type.IsInstanceOfType(c)).ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            CollectInChildren(this, includeInactive, result);
            return result.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go._activeSelf)
                return;
            result.AddRange(go._components.Where(c => !c._destroyed).OfType<T>());
            foreach (Transform child in go._transform._children)
                CollectInChildren(child.gameObject, includeInactive, result);
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName)
        {
            BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (GameObject go in Descendants(this))
                received |= Messages.Send(go, methodName, parameter);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        internal static IEnumerable<GameObject> Descendants(GameObject root)
        {
            yield return root;
            foreach (Transform child in root._transform._children.ToArray())
            {
                foreach (GameObject go in Descendants(child.gameObject))
                    yield return go;
            }
        }

        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string path = rooted ? name.Substring(1) : name;
            foreach (GameObject root in EngineLoop.Roots())
            {
                if (!root._activeSelf)
                    continue;
                if (path.Contains("/"))
                {
                    string[] parts = path.Split('/');
                    if (root.name != parts[0])
                        continue;
                    Transform t = root._transform.FindExisting(string.Join("/", parts.Skip(1)));
                    if (t != null && t.gameObject.activeInHierarchy)
                        return t.gameObject;
                    continue;
                }
                foreach (GameObject go in Descendants(root))
                {
                    if (go.name == path && go.activeInHierarchy && (!rooted || go == root))
                        return go;
                }
            }
            return null;
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}
