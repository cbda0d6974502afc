// Stand-in for HOTween (tween engine): IHOTweenComponent and ABSTweenComponent, the timing shared by tweeners and sequences.
using System.Collections;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    public interface IHOTweenComponent
    {
    }

    public abstract class ABSTweenComponent : IHOTweenComponent
    {
        internal string id;
        internal int intId = -1;
        internal int loops = 1;                 // -1: endless
        internal LoopType loopType = LoopType.Restart;
        internal TweenDelegate.TweenCallback onStart;
        internal TweenDelegate.TweenCallback onComplete;

        internal float duration;                // one loop
        internal float elapsed;                 // over all loops
        internal bool isPaused;
        internal bool isComplete;
        internal bool started;
        internal Sequence parent;               // set once a sequence holds it
        int loopIndex;
        bool isDestroyed;

        public bool destroyed { get { return isDestroyed; } }

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

        public void Play()
        {
            if (isDestroyed)
                return;
            isPaused = false;
            if (parent == null && !isComplete)
                HOTween.Add(this);
        }

        public void Kill()
        {
            if (isDestroyed)
                return;
            isDestroyed = true;
            HOTween.Remove(this);
            OnKill();
        }

        // Jumps to the end and calls OnComplete; endless loops have no end, so they are left as they are.
        public void Complete()
        {
            if (isDestroyed || loops < 0)
                return;
            if (!isComplete)
                GoTo(FullDuration);
            if (parent == null)
                Kill();
        }

        public IEnumerator WaitForCompletion()
        {
            while (!isComplete && !isDestroyed)
                yield return null;
        }

        internal void Advance(float deltaTime)
        {
            if (isDestroyed || isPaused || isComplete)
                return;
            GoTo(elapsed + deltaTime);
            if (isComplete && parent == null)
                Kill();
        }

        // Puts the component at the given time of its whole run (all loops), firing OnStart the first time
        // and OnComplete when the end is reached.
        internal void GoTo(float time)
        {
            if (!started)
            {
                started = true;
                Startup();
                if (onStart != null)
                    onStart();
                if (isDestroyed)
                    return;
            }
            float full = FullDuration;
            if (time > full)
                time = full;
            if (time < 0f)
                time = 0f;
            elapsed = time;

            if (duration <= 0f)
            {
                Apply(duration, true);
            }
            else
            {
                int loop = (int)(time / duration);
                float t = time - loop * duration;
                if (loops >= 0 && loop >= loops)
                {
                    loop = loops - 1;
                    t = duration;
                }
                // Each loop passed over is finished first, then the next one starts from its beginning.
                while (loopIndex < loop && !isDestroyed)
                {
                    Apply(LoopForward(loopIndex) ? duration : 0f, LoopForward(loopIndex));
                    loopIndex++;
                    Rewind();
                }
                if (loopIndex > loop)
                {
                    loopIndex = loop;
                    Rewind();
                }
                if (isDestroyed)
                    return;
                bool forward = LoopForward(loop);
                Apply(forward ? t : duration - t, forward);
            }
            if (isDestroyed)
                return;

            if (time >= full && !isComplete)
            {
                isComplete = true;
                if (onComplete != null)
                    onComplete();
            }
            else if (time < full)
            {
                isComplete = false;
            }
        }

        bool LoopForward(int loop)
        {
            return loopType != LoopType.Yoyo || loop % 2 == 0;
        }

        // Back to the start of a run, as a sequence does with its parts when it loops.
        internal void Restart()
        {
            if (!started)
                return;
            loopIndex = 0;
            elapsed = 0f;
            isComplete = false;
            Rewind();
            Apply(0f, true);
        }

        internal abstract void Startup();

        // Sets the tweened values for the given time inside one loop.
        internal abstract void Apply(float time, bool forward);

        internal virtual void Rewind()
        {
        }

        internal virtual void OnKill()
        {
        }

        // Kills the parts tweening the target; returns how many.
        internal abstract int KillTarget(object target);

        internal abstract void Collect(System.Predicate<ABSTweenComponent> match, System.Collections.Generic.List<ABSTweenComponent> found);
    }
}
