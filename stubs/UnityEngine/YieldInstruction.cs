// Stand-in for UnityEngine (Unity engine API): YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame, AsyncOperation.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal float progressValue;
        internal bool done;

        public bool allowSceneActivation { get; set; } = true;

        public float progress { get { return progressValue; } }

        public bool isDone { get { return done; } }
    }

    // A running coroutine: a stack of enumerators (nested IEnumerators on top) and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, Other }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Wait wait;
        internal int resumeFrame;
        internal double resumeTime;
        internal object waitOn;           // a Coroutine or AsyncOperation
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (done) return false;
            if (endOfFrame) return wait == Wait.EndOfFrame;
            switch (wait)
            {
                case Wait.Frame: return Time.frameCount >= resumeFrame;
                case Wait.Seconds: return Time.timeD >= resumeTime;
                case Wait.Other:
                    if (waitOn is Coroutine c) return c.done;
                    if (waitOn is AsyncOperation op) return op.isDone;
                    return true;
                default: return false;
            }
        }

        // Runs the coroutine up to its next yield.
        internal void Advance()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    Finish();
                    return;
                }
                if (done) return;   // stopped from inside its own step
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) Finish();
                    continue;
                }
                object y = top.Current;
                if (y == null)
                {
                    wait = Wait.Frame;
                    resumeFrame = Time.frameCount + 1;
                }
                else if (y is WaitForSeconds ws)
                {
                    wait = Wait.Seconds;
                    resumeTime = Time.timeD + ws.seconds;
                }
                else if (y is WaitForEndOfFrame)
                {
                    wait = Wait.EndOfFrame;
                }
                else if (y is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                else if (y is Coroutine || y is AsyncOperation)
                {
                    wait = Wait.Other;
                    waitOn = y;
                    if (Ready(false)) continue;
                }
                else
                {
                    wait = Wait.Frame;
                    resumeFrame = Time.frameCount + 1;
                }
                return;
            }
        }

        internal void Finish()
        {
            done = true;
            stack.Clear();
            EngineHost.coroutines.Remove(this);
        }
    }
}
