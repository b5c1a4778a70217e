// The stand-in's own player loop (not part of Unity's API): runs frames with a fixed time step, the lifecycle messages,
// Invoke, coroutines, destruction and scene loads, and reads the command stream that stands for the mouse and keyboard.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>
        /// Every frame advances game time by exactly 1/30 s times Time.timeScale, however long it
        /// took to run, whereas Unity measures each frame's real duration.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        private class Invocation
        {
            public MonoBehaviour Target;
            public string Method;
            public float Time;
            public float Repeat;
        }

        private static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Invocation> Invokes = new List<Invocation>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> Doomed = new List<KeyValuePair<Object, float>>();
        private static AsyncOperation _sceneRequest;

        public static bool QuitRequested { get; internal set; }

        internal static void Register(GameObject go)
        {
            Objects.Add(go);
        }

        internal static IEnumerable<GameObject> Roots()
        {
            return Objects.Where(go => go._transform._parent == null && !go._destroyed).ToArray();
        }

        private static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (!go.IsLive)
                    continue;
                foreach (Component c in go._components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb._destroyed && mb._enabled && mb._awoken && go.IsLive)
                        yield return mb;
                }
            }
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb._awoken)
            {
                mb._awoken = true;
                Messages.Lifecycle(mb, "Awake");
            }
            if (mb._enabled && !mb._destroyed && mb.gameObject.IsLive)
                Messages.Lifecycle(mb, "OnEnable");
        }

        internal static void Activate(GameObject go)
        {
            if (go.IsLive)
                ActiveChanged(go, true);
        }

        internal static void ActiveChanged(GameObject go, bool live)
        {
            foreach (GameObject d in ActiveSubtree(go))
            {
                foreach (Component c in d._components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb._destroyed)
                        continue;
                    if (live)
                    {
                        if (!mb._awoken)
                            Wake(mb);
                        else if (mb._enabled)
                            Messages.Lifecycle(mb, "OnEnable");
                    }
                    else
                    {
                        StopCoroutines(mb, co => true);
                        if (mb._awoken && mb._enabled)
                            Messages.Lifecycle(mb, "OnDisable");
                    }
                }
            }
        }

        private static IEnumerable<GameObject> ActiveSubtree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go._transform._children.ToArray())
            {
                if (!child.gameObject._activeSelf)
                    continue;
                foreach (GameObject d in ActiveSubtree(child.gameObject))
                    yield return d;
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb, bool enabled)
        {
            Messages.Lifecycle(mb, enabled ? "OnEnable" : "OnDisable");
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            Invokes.Add(new Invocation { Target = target, Method = method, Time = Time.time + time, Repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour target, string method)
        {
            Invokes.RemoveAll(i => i.Target == target && (method == null || i.Method == method));
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, System.Collections.IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine, methodName);
            Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in Coroutines.Where(c => c.Owner == owner && which(c)).ToArray())
            {
                co.Done = true;
                Coroutines.Remove(co);
            }
        }

        private static void Step(Coroutine co)
        {
            try
            {
                co.Step();
            }
            catch (Exception e)
            {
                co.Done = true;
                Debug.LogException(e);
            }
            if (co.Done)
                Coroutines.Remove(co);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            Doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed)
                return;
            // A Transform matches none of the branches below and is left as it is, with no
            // message; Unity refuses it too but logs an error.
            if (obj is GameObject go)
            {
                List<GameObject> all = GameObject.Descendants(go).ToList();
                foreach (GameObject d in all)
                {
                    bool live = d.IsLive;
                    foreach (Component c in d._components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb._awoken && mb._enabled && live)
                            Messages.Lifecycle(mb, "OnDisable");
                    }
                }
                foreach (GameObject d in all)
                {
                    foreach (Component c in d._components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb._awoken)
                            Messages.Lifecycle(mb, "OnDestroy");
                    }
                }
                go._transform.Detach();
                foreach (GameObject d in all)
                {
                    foreach (Component c in d._components)
                        Forget(c);
                    d._destroyed = true;
                    Objects.Remove(d);
                }
            }
            else if (obj is Component comp && !(obj is Transform))
            {
                if (comp is MonoBehaviour mb && mb._awoken)
                {
                    if (mb._enabled && mb.gameObject.IsLive)
                        Messages.Lifecycle(mb, "OnDisable");
                    Messages.Lifecycle(mb, "OnDestroy");
                }
                comp.gameObject?._components.Remove(comp);
                Forget(comp);
            }
            else if (!(obj is Component))
            {
                obj._destroyed = true;
            }
        }

        private static void Forget(Component c)
        {
            c._destroyed = true;
            if (c is MonoBehaviour mb)
            {
                CancelInvokes(mb, null);
                StopCoroutines(mb, co => true);
            }
        }

        internal static void RequestScene(AsyncOperation op)
        {
            _sceneRequest = op;
        }

        private static void LoadScene(AsyncOperation op)
        {
            foreach (GameObject root in Roots())
            {
                if (!root._dontDestroy)
                    DestroyNow(root);
            }
            // No objects are read from a scene file here, unlike Unity's scene load; the new scene
            // is only its name, and what remains are the roots marked to outlive loads.
            var scene = new Scene { name = op.SceneName };
            SceneManager.Active = scene;
            SceneManager.Raise(scene);
            op.isDone = true;
        }

        /// <summary>Runs one frame: Start, Update, Invoke, coroutines, LateUpdate, end of frame, destruction, scene load.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            Time.unscaledTime += FrameTime;
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (!mb._started)
                {
                    mb._started = true;
                    Messages.Lifecycle(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb._started)
                    Messages.Lifecycle(mb, "Update");
            }
            foreach (Invocation inv in Invokes.Where(i => i.Time <= Time.time + 0.0001f).ToArray())
            {
                if (inv.Repeat > 0f)
                    inv.Time += inv.Repeat;
                else
                    Invokes.Remove(inv);
                if (inv.Target._destroyed)
                {
                    Invokes.Remove(inv);
                    continue;
                }
                if (Messages.Find(inv.Target.GetType(), inv.Method) == null)
                    Debug.LogError("Trying to Invoke method: " + inv.Target.GetType().Name + "." + inv.Method + " couldn't be called.");
                else
                    Messages.Call(inv.Target, inv.Method);
            }
            foreach (Coroutine co in Coroutines.ToArray())
            {
                if (!co.Done && !co.AtEndOfFrame && co.Ready)
                    Step(co);
            }
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb._started)
                    Messages.Lifecycle(mb, "LateUpdate");
            }
            foreach (Coroutine co in Coroutines.ToArray())
            {
                if (!co.Done && co.AtEndOfFrame)
                    Step(co);
            }
            // Destruction comes after the end-of-frame coroutines, so they still see objects
            // destroyed this frame, whereas Unity removes them before rendering and so before
            // WaitForEndOfFrame resumes.
            foreach (KeyValuePair<Object, float> doomed in Doomed.Where(d => d.Value <= Time.time + 0.0001f).ToArray())
            {
                Doomed.Remove(doomed);
                DestroyNow(doomed.Key);
            }
            if (_sceneRequest != null && --_sceneRequest.FramesLeft < 0 && _sceneRequest.allowSceneActivation)
            {
                AsyncOperation op = _sceneRequest;
                _sceneRequest = null;
                LoadScene(op);
            }
            Input.EndFrame();
        }

        /// <summary>Runs frames for that much game time.</summary>
        public static void Wait(float seconds)
        {
            // Game time passes only as frames run, not in real time as in Unity: 1 s gives ceil(30
            // - 0.001) = 30 frames and 0.05 s gives ceil(1.5 - 0.001) = 2; the small margin keeps
            // float error from adding a frame.
            int frames = Mathf.CeilToInt(seconds / FrameTime - 0.001f);
            for (int i = 0; i < frames && !QuitRequested; i++)
                Frame();
        }

        /// <summary>Reads one command a line and runs one frame after each, until the stream ends or the game quits.</summary>
        public static void Run(TextReader commands)
        {
            string line;
            while (!QuitRequested && (line = commands.ReadLine()) != null)
                Execute(line);
            // OnApplicationQuit goes to every live behaviour once the commands end or a quit is
            // asked, as Unity sends it when the player exits.
            foreach (MonoBehaviour mb in LiveBehaviours())
                Messages.Lifecycle(mb, "OnApplicationQuit");
        }

        /// <summary>Carries out one command of the stream (see README) and runs one frame.</summary>
        public static void Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                return;
            Console.WriteLine("> " + line);
            string[] parts = line.Split(new[] { ' ' }, 2);
            string verb = parts[0];
            string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            string target = verb == "type" || verb == "drag" ? arg.Split(' ')[0] : arg;
            if ((verb == "click" || verb == "hover" || verb == "leave" || verb == "type" || verb == "drag")
                && FindNamed(target, ScreenText.Shows) == null && FindNamed(target) != null)
            {
                Console.WriteLine(verb + ": " + target + " is not shown");
                Frame();
                return;
            }
            switch (verb)
            {
                case "click":
                case "hover":
                case "leave":
                    Pointer(verb, arg);
                    break;
                case "type":
                    string[] typed = arg.Split(new[] { ' ' }, 2);
                    GameObject field = FindNamed(typed[0], ScreenText.Shows);
                    if (field == null || !Pointers.Type(field, typed.Length > 1 ? typed[1] : string.Empty))
                        Console.WriteLine("type: no input field " + typed[0]);
                    break;
                case "drag":
                    string[] dragged = arg.Split(' ');
                    GameObject bar = FindNamed(dragged[0], ScreenText.Shows);
                    if (bar == null || dragged.Length < 2 || !Pointers.Drag(bar, float.Parse(dragged[1], CultureInfo.InvariantCulture)))
                        Console.WriteLine("drag: no scrollbar or slider " + dragged[0]);
                    break;
                case "mouse":
                    Mouse(arg.Split(' '));
                    break;
                case "key":
                    if (Enum.TryParse(arg, true, out KeyCode key))
                        Input.KeysDown.Add(key);
                    else
                        Console.WriteLine("key: unknown key " + arg);
                    break;
                case "wait":
                    Wait(float.Parse(arg, CultureInfo.InvariantCulture));
                    return;
                case "screen":
                    Console.Write(ScreenText.Describe(arg.Length > 0 ? FindNamed(arg) : null, arg));
                    return;
                case "quit":
                    QuitRequested = true;
                    return;
                default:
                    Console.WriteLine("unknown command: " + verb);
                    return;
            }
            Frame();
        }

        private static void Mouse(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("mouse: down|move|up|rdown|rup X Y");
                return;
            }
            // Unity sends OnMouse messages to the collider under the cursor; this method only sets
            // Input's buttons and position and clears Pointers.Over.
            Pointers.Over = null;
            Input.mousePosition = new Vector3(float.Parse(args[1], CultureInfo.InvariantCulture), float.Parse(args[2], CultureInfo.InvariantCulture), 0f);
            int button = args[0].StartsWith("r") ? 1 : 0;
            string action = args[0].TrimStart('r');
            if (action == "down")
            {
                Input.Held[button] = true;
                Input.Down[button] = true;
            }
            else if (action == "up")
            {
                Input.Held[button] = false;
                Input.Up[button] = true;
            }
        }

        private static void Pointer(string verb, string name)
        {
            GameObject target = FindNamed(name, ScreenText.Shows);
            if (target == null)
            {
                GameObject wired = verb == "click" ? WiredButton(name) : null;
                if (wired != null)
                    Console.WriteLine("click: " + name + " is reached by clicking " + wired.name);
                else if (verb != "click" || !CallMethod(name))
                    Console.WriteLine(verb + ": nothing named " + name);
                return;
            }
            // A click sends OnMouseDown, OnMouseUp and OnMouseUpAsButton all within one command,
            // before the frame runs, where in Unity they come in the frames the button goes down
            // and up.
            if (verb == "click")
            {
                Pointers.Over = target;
                // The button is held while OnMouseDown runs, as in the frame it goes down.
                bool held = Input.Held[0];
                Input.Held[0] = true;
                Messages.Send(target, "OnMouseDown", null);
                Input.Held[0] = held;
                Messages.Send(target, "OnMouseUp", null);
                Messages.Send(target, "OnMouseUpAsButton", null);
                Pointers.Click(target);
            }
            else if (verb == "hover")
            {
                Pointers.Over = target;
                Messages.Send(target, "OnMouseEnter", null);
                Pointers.Enter(target);
            }
            else
            {
                Pointers.Over = null;
                Messages.Send(target, "OnMouseExit", null);
                Pointers.Exit(target);
            }
        }

        /// <summary>An active object named so, or whose path ends so; the last made wins, as it lies on top.
        /// "NAME#N" takes the N-th of them (from 1) in hierarchy order. A filter keeps only the objects it accepts.</summary>
        internal static GameObject FindNamed(string name, Func<GameObject, bool> filter = null)
        {
            int hash = name.LastIndexOf('#');
            int nth = hash > 0 && int.TryParse(name.Substring(hash + 1), out int n) ? n : 0;
            if (nth > 0)
                name = name.Substring(0, hash);
            GameObject found = null;
            foreach (GameObject root in Roots())
            {
                foreach (GameObject go in GameObject.Descendants(root))
                {
                    if (go.activeInHierarchy && (go.name == name || IsPath(PathOf(go), name)) && (filter == null || filter(go)))
                    {
                        found = go;
                        if (--nth == 0)
                            return go;
                    }
                }
            }
            return nth > 0 ? null : found;
        }

        private static bool IsPath(string path, string name)
        {
            return path == name || path.EndsWith("/" + name);
        }

        internal static string PathOf(GameObject go)
        {
            Transform p = go.transform.parent;
            return p == null ? go.name : PathOf(p.gameObject) + "/" + go.name;
        }

        /// <summary>A button of the scene that a prefab's file wires to the method: the method is reached through it alone.</summary>
        private static GameObject WiredButton(string method)
        {
            return Objects.FirstOrDefault(go => !go._destroyed
                && go._components.OfType<UI.Button>().Any(b => b.onClick.Persistent.Any(call => call.Value == method)));
        }

        /// <summary>Stands for a button that a prefab wires to a method: calls the public method on the active component that
        /// has it; "OBJECT/METHOD" calls it on a component of that object, private too, as a prefab's button may be wired.</summary>
        private static bool CallMethod(string method)
        {
            int slash = method.LastIndexOf('/');
            GameObject owner = slash > 0 ? FindNamed(method.Substring(0, slash)) : null;
            if (slash > 0 && owner == null)
                return false;
            method = method.Substring(slash + 1);
            foreach (MonoBehaviour mb in LiveBehaviours().Reverse())
            {
                if (owner != null && mb.gameObject != owner)
                    continue;
                System.Reflection.MethodInfo m = owner != null ? Messages.Find(mb.GetType(), method)
                    : mb.GetType().GetMethod(method, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                if (m != null && m.GetParameters().Length == 0)
                {
                    Messages.Invoke(mb, m, null);
                    return true;
                }
            }
            return false;
        }
    }
}
