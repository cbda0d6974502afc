namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// The visibility of an event.  Hidden events are obscured in some user interfaces.
    /// Events should be marked as revealed when the user types of engages in a related activity.
    /// </summary>
    public enum EventVisibility
    {
        /// <summary>The event is hidden from the user interface.</summary>
        Hidden = 1,

        /// <summary>The event is visible in the user interface.</summary>
        Revealed = 2
    }
}
