// Stand-in for Unity's coroutine types: Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Root;
        internal readonly string MethodName;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Waiting;
        internal float ResumeTime;
        internal int ResumeFrame;
        internal bool AtEndOfFrame;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner = owner;
            Root = routine;
            MethodName = methodName;
            Stack.Push(routine);
        }

        internal bool Ready
        {
            get
            {
                if (Waiting is Coroutine other)
                    return other.Done;
                if (Waiting is AsyncOperation op)
                    return op.isDone;
                if (Waiting is CustomYieldInstruction custom)
                    return !custom.keepWaiting;
                return Time.frameCount >= ResumeFrame && Time.time >= ResumeTime - 0.0001f;
            }
        }

        /// <summary>Runs the routine to its next yield; nested enumerators run in place.</summary>
        internal void Step()
        {
            Waiting = null;
            AtEndOfFrame = false;
            ResumeTime = 0f;
            ResumeFrame = 0;
            while (Stack.Count > 0)
            {
                IEnumerator top = Stack.Peek();
                if (!top.MoveNext())
                {
                    Stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    Stack.Push(nested);
                    continue;
                }
                if (current is WaitForSeconds wait)
                    ResumeTime = Time.time + wait.Seconds;
                else if (current is WaitForEndOfFrame)
                    AtEndOfFrame = true;
                else if (current is Coroutine || current is AsyncOperation || current is CustomYieldInstruction)
                    Waiting = current;
                else
                    ResumeFrame = Time.frameCount + 1;
                return;
            }
            Done = true;
        }
    }
}
