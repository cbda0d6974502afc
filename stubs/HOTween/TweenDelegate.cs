// Stand-in for HOTween (tween engine): TweenDelegate's callback types and the TweenEvent a callback receives.
namespace Holoville.HOTween.Core
{
    public class TweenDelegate
    {
        public delegate void TweenCallback();

        public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
    }
}

namespace Holoville.HOTween
{
    // Nothing reads a callback's data, so it carries none.
    public class TweenEvent
    {
    }
}

namespace Holoville.HOTween.Core.Easing
{
    // The one easing curve of this stand-in: every EaseType maps elapsed time to progress linearly.
    public static class LinearEase
    {
        public static float Evaluate(float elapsed, float duration)
        {
            if (duration <= 0f || elapsed >= duration)
                return 1f;
            return elapsed <= 0f ? 0f : elapsed / duration;
        }
    }
}
