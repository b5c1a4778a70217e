// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvents that really call their listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> Listeners = new List<Delegate>();

        /// <summary>Set by a prefab's file: persistent calls, each sending its message to its object, as a persistent call to GameObject.SendMessage does; they run before the listeners.</summary>
        internal readonly List<KeyValuePair<GameObject, string>> Persistent = new List<KeyValuePair<GameObject, string>>();

        public void RemoveAllListeners()
        {
            Listeners.Clear();
        }

        protected void Call(params object[] args)
        {
            foreach (KeyValuePair<GameObject, string> call in Persistent.ToArray())
                call.Key.SendMessage(call.Value);
            foreach (Delegate d in Listeners.ToArray())
            {
                try
                {
                    d.DynamicInvoke(args);
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            Listeners.Remove(call);
        }

        public void Invoke()
        {
            Call();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            Listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            Listeners.Remove(call);
        }

        public void Invoke(T0 arg0)
        {
            Call(arg0);
        }
    }
}
