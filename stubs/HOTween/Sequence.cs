// Stand-in for HOTween (tween engine): Sequence, which plays tweens, intervals and callbacks on one timeline.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    public class Sequence : ABSTweenComponent
    {
        sealed class Item
        {
            internal float start;
            internal ABSTweenComponent tween;
            internal TweenDelegate.TweenCallbackWParms callback;
            internal bool called;
        }

        readonly List<Item> items = new List<Item>();   // kept in order of start time

        // A new sequence waits for Play.
        public Sequence() : this(new SequenceParms())
        {
        }

        public Sequence(SequenceParms p_parms)
        {
            p_parms.InitComponent(this);
            isPaused = true;
        }

        public float Insert(float p_time, IHOTweenComponent p_twMember)
        {
            ABSTweenComponent tween = (ABSTweenComponent)p_twMember;
            HOTween.Remove(tween);
            tween.parent = this;
            tween.isPaused = false;
            Add(new Item { start = p_time, tween = tween });
            duration = Math.Max(duration, p_time + tween.FullDuration);
            return duration;
        }

        public float Append(IHOTweenComponent p_twMember)
        {
            return Insert(duration, p_twMember);
        }

        public float AppendInterval(float p_duration)
        {
            duration += p_duration;
            return duration;
        }

        public float AppendCallback(TweenDelegate.TweenCallbackWParms p_callback, params object[] p_callbackParms)
        {
            // p_callbackParms are dropped: the callback gets a TweenEvent without them, where
            // HOTween hands them over in its parms.
            Add(new Item { start = duration, callback = p_callback });
            return duration;
        }

        void Add(Item item)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].start > item.start)
                i--;
            items.Insert(i, item);
        }

        internal override void Startup()
        {
        }

        // Forward, each part is set in order of start time and callbacks whose time has come are called;
        // backward (a yoyo loop), the parts are set in reverse order and no callback is called.
        internal override void Apply(float time, bool forward)
        {
            for (int n = 0; n < items.Count; n++)
            {
                Item item = items[forward ? n : items.Count - 1 - n];
                float local = time - item.start;
                if (item.tween != null)
                {
                    ABSTweenComponent tween = item.tween;
                    if (tween.destroyed)
                        continue;
                    if (local < 0f)
                    {
                        if (tween.started && tween.elapsed > 0f)
                            tween.GoTo(0f);
                    }
                    else
                    {
                        float full = tween.FullDuration;
                        if (!(tween.isComplete && local >= full))
                            tween.GoTo(Math.Min(local, full));
                    }
                }
                else if (forward && local >= 0f && !item.called)
                {
                    item.called = true;
                    item.callback(new TweenEvent());
                }
                if (destroyed)
                    return;
            }
        }

        // A new loop: callbacks are due again, and a restarting loop puts its parts back to their start values.
        internal override void Rewind()
        {
            for (int n = items.Count - 1; n >= 0; n--)
            {
                Item item = items[n];
                item.called = false;
                if (item.tween != null && loopType == LoopType.Restart)
                    item.tween.Restart();
            }
        }

        internal override void OnKill()
        {
            foreach (Item item in items)
            {
                if (item.tween != null)
                    item.tween.Kill();
            }
        }

        internal override int KillTarget(object target)
        {
            int count = 0;
            foreach (Item item in items)
            {
                if (item.tween != null)
                    count += item.tween.KillTarget(target);
            }
            return count;
        }

        internal override void Collect(Predicate<ABSTweenComponent> match, List<ABSTweenComponent> found)
        {
            if (destroyed)
                return;
            if (match(this))
                found.Add(this);
            foreach (Item item in items)
            {
                if (item.tween != null)
                    item.tween.Collect(match, found);
            }
        }
    }
}
