// Stand-in for HOTween (tween engine): the chained settings TweenParms and SequenceParms.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    public abstract class ABSTweenComponentParms
    {
        internal string id;
        internal int intId = -1;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal TweenDelegate.TweenCallback onStart;
        internal TweenDelegate.TweenCallback onComplete;

        internal void InitComponent(ABSTweenComponent component)
        {
            component.id = id;
            component.intId = intId;
            component.loops = loops;
            component.loopType = loopType;
            component.onStart = onStart;
            component.onComplete = onComplete;
        }
    }

    public class TweenParms : ABSTweenComponentParms
    {
        internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();

        // The end value, or a plugin that computes the values.
        public TweenParms Prop(string p_propName, object p_endVal)
        {
            props.Add(new KeyValuePair<string, object>(p_propName, p_endVal));
            return this;
        }

        // Every ease type runs linearly in this stand-in (Core.Easing.LinearEase).
        public TweenParms Ease(EaseType p_easeType)
        {
            return this;
        }

        /// <summary>
        /// The overshoot or amplitude is dropped here too, while HOTween uses it to shape Back and
        /// Elastic eases.
        /// </summary>
        public TweenParms Ease(EaseType p_easeType, float p_overshootOrAmplitude)
        {
            return Ease(p_easeType);
        }

        /// <summary>
        /// Amplitude and period are dropped as well, while in HOTween they shape Elastic eases.
        /// </summary>
        public TweenParms Ease(EaseType p_easeType, float p_amplitude, float p_period)
        {
            return Ease(p_easeType);
        }

        public TweenParms Id(string p_id)
        {
            id = p_id;
            return this;
        }

        public TweenParms OnStart(TweenDelegate.TweenCallback p_function)
        {
            onStart = p_function;
            return this;
        }

        public TweenParms OnComplete(TweenDelegate.TweenCallback p_function)
        {
            onComplete = p_function;
            return this;
        }
    }

    public class SequenceParms : ABSTweenComponentParms
    {
        public SequenceParms Id(string p_id)
        {
            id = p_id;
            return this;
        }

        public SequenceParms IntId(int p_intId)
        {
            intId = p_intId;
            return this;
        }

        // -1 loops without end.
        public SequenceParms Loops(int p_loops)
        {
            loops = p_loops;
            return this;
        }

        public SequenceParms Loops(int p_loops, LoopType p_loopType)
        {
            loops = p_loops;
            loopType = p_loopType;
            return this;
        }

        public SequenceParms OnComplete(TweenDelegate.TweenCallback p_function)
        {
            onComplete = p_function;
            return this;
        }
    }
}
