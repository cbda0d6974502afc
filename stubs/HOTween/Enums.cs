// Stand-in for HOTween (tween engine): the EaseType, LoopType and PathType enums.
namespace Holoville.HOTween
{
    // Every ease type runs linearly in this stand-in.
    public enum EaseType
    {
        Linear,
        EaseInSine,
        EaseInOutSine,
        EaseOutQuad,
        EaseInOutQuad,
        EaseOutQuart,
        EaseOutBack,
        EaseOutBounce
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    // Linear goes straight from point to point; Curved and CatmullRom pass a smooth curve through the points.
    public enum PathType
    {
        Linear,
        Curved,
        CatmullRom
    }
}
