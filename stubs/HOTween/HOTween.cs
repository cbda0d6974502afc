// Stand-in for HOTween (tween engine): HOTween's To/Kill/Complete and the hidden object whose Update advances every tween.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
    public class HOTween
    {
        static readonly List<ABSTweenComponent> tweens = new List<ABSTweenComponent>();
        static HOTweenUpdater updater;

        // Starts at once and runs on the next frames.
        public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
        {
            Tweener tweener = new Tweener(p_target, p_duration, p_parms);
            Add(tweener);
            return tweener;
        }

        public static Tweener To(object p_target, float p_duration, string p_propName, object p_endVal)
        {
            return To(p_target, p_duration, new TweenParms().Prop(p_propName, p_endVal));
        }

        // Kills every tween of the target, also inside sequences.
        public static int Kill(object p_target)
        {
            int count = 0;
            foreach (ABSTweenComponent tween in tweens.ToArray())
                count += tween.KillTarget(p_target);
            return count;
        }

        public static int Kill(string p_id)
        {
            return KillAll(Find(t => t.id == p_id));
        }

        public static int Kill(int p_intId)
        {
            return KillAll(Find(t => t.intId == p_intId));
        }

        public static int Kill(Tweener p_tweener)
        {
            return KillOne(p_tweener);
        }

        public static int Kill(Sequence p_sequence)
        {
            return KillOne(p_sequence);
        }

        // Completes every tween of the target, also inside sequences, in order of their start.
        public static int Complete(object p_target)
        {
            return CompleteAll(Find(t => t is Tweener tweener && ReferenceEquals(tweener.target, p_target)));
        }

        public static int Complete(string p_id)
        {
            return CompleteAll(Find(t => t.id == p_id));
        }

        public static int Complete(int p_intId)
        {
            return CompleteAll(Find(t => t.intId == p_intId));
        }

        static int KillOne(ABSTweenComponent tween)
        {
            if (tween == null || tween.destroyed)
                return 0;
            tween.Kill();
            return 1;
        }

        static int KillAll(List<ABSTweenComponent> found)
        {
            foreach (ABSTweenComponent tween in found)
                tween.Kill();
            return found.Count;
        }

        static int CompleteAll(List<ABSTweenComponent> found)
        {
            int count = 0;
            foreach (ABSTweenComponent tween in found)
            {
                if (!tween.destroyed && tween.loops >= 0)
                {
                    tween.Complete();
                    count++;
                }
            }
            return count;
        }

        static List<ABSTweenComponent> Find(Predicate<ABSTweenComponent> match)
        {
            List<ABSTweenComponent> found = new List<ABSTweenComponent>();
            foreach (ABSTweenComponent tween in tweens.ToArray())
                tween.Collect(match, found);
            return found;
        }

        internal static void Add(ABSTweenComponent tween)
        {
            if (updater == null)
            {
                // None yet, or destroyed with the rest of the world by the host: the tweens it ran are gone.
                tweens.Clear();
                GameObject go = new GameObject("HOTween");
                UnityEngine.Object.DontDestroyOnLoad(go);
                updater = go.AddComponent<HOTweenUpdater>();
            }
            if (!tweens.Contains(tween))
                tweens.Add(tween);
        }

        internal static void Remove(ABSTweenComponent tween)
        {
            tweens.Remove(tween);
        }

        internal static void Update(float deltaTime)
        {
            foreach (ABSTweenComponent tween in tweens.ToArray())
            {
                if (tween.destroyed || tween.parent != null)
                {
                    tweens.Remove(tween);
                    continue;
                }
                try
                {
                    tween.Advance(deltaTime);
                }
                catch (Exception e)
                {
                    // A failing callback stops only its own tween.
                    Debug.LogException(e);
                    tween.Kill();
                }
            }
        }

        internal static void Clear()
        {
            tweens.Clear();
        }
    }

    // Lives on a DontDestroyOnLoad object and advances the tweens once a frame by the scaled frame time.
    internal class HOTweenUpdater : MonoBehaviour
    {
        void Update()
        {
            HOTween.Update(Time.deltaTime);
        }

        void OnDestroy()
        {
            HOTween.Clear();
        }
    }
}
