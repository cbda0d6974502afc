/*
 * Quest states; NONE and TRACKING both equal 0, so they cannot be told apart at runtime.
 */
namespace PriveLio.Quest
{
    public enum STATE
    {
        NONE = 0,
        TRACKING = 0,
        ACHIEVED = 1,
        REWARDED = 2
    }
}
