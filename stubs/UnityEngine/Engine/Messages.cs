// Stand-in's own: finds and calls the message methods (Awake, Update, SendMessage targets...) by name, as Unity does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> Cache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The lifecycle message being called, or null.</summary>
        internal static string Current;

        internal static MethodInfo Find(Type type, string name)
        {
            if (Cache.TryGetValue((type, name), out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                    break;
            }
            Cache[(type, name)] = found;
            return found;
        }

        /// <summary>Calls the method; an exception is logged as Unity logs it and the caller goes on.</summary>
        internal static object Call(MonoBehaviour target, string name, object value = null)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null)
                return null;
            return Invoke(target, m, value);
        }

        internal static object Invoke(object target, MethodInfo m, object value)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        /// <summary>Calls a lifecycle message; one returning IEnumerator runs as a coroutine.</summary>
        internal static void Lifecycle(MonoBehaviour target, string name)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null || m.GetParameters().Length != 0)
                return;
            string outer = Current;
            Current = name;
            object result;
            try
            {
                result = Invoke(target, m, null);
            }
            finally
            {
                Current = outer;
            }
            if (result is System.Collections.IEnumerator routine)
                EngineLoop.StartCoroutine(target, routine, null);
        }

        internal static bool Send(GameObject go, string name, object value)
        {
            if (go._destroyed || !go.activeInHierarchy)
                return false;
            bool received = false;
            foreach (Component c in go._components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb._destroyed && Find(mb.GetType(), name) != null)
                {
                    received = true;
                    Call(mb, name, value);
                }
            }
            return received;
        }
    }
}
