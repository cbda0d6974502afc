/// <summary>
/// Colour codes of Data.Bubble.c: 0 to 5 index the bubble sprites, 99 asks for a random colour.
/// </summary>
public enum BubbleColor
{
    Red = 0,
    Green = 1,
    Blue = 2,
    Yellow = 3,
    Purple = 4,
    Orange = 5,
    Random = 99,
}
