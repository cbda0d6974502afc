namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Position gravity. Used to specify which edge of the screen to position something on. This can
    /// include left/right/top/bottom, or center in a particular direction.
    /// </summary>
    public enum Gravity
    {
        /// <summary>
        /// Position the object against the top edge of the screen.
        /// </summary>
        TOP = 0x30,

        /// <summary>
        /// Position the object against the bottom edge of the screen.
        /// </summary>
        BOTTOM = 0x50,

        /// <summary>
        /// Position the object against the left edge of the screen.
        /// </summary>
        LEFT = 0x03,

        /// <summary>
        /// Position the object against the right edge of the screen.
        /// </summary>
        RIGHT = 0x05,

        /// <summary>
        /// Position the object in the horizontal center of the screen.
        /// </summary>
        CENTER_HORIZONTAL = 0x01,
    }
}
