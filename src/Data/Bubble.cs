namespace Data
{
    /// <summary>
    /// One cell of a board: t is the BubbleType number, c the colour code (99 random, above 9 two
    /// colours packed), x and y the hex cell with odd rows shifted right.
    /// </summary>
    public class Bubble
    {
        public int t;
        public int c;
        public int x;
        public int y;
    }
}
