namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Specifies the time span for a leaderboard request.
    /// </summary>
    public enum LeaderboardTimeSpan
    {
        /// <summary>
        /// Request scores across all time span.
        /// </summary>
        AllTime = 3,

        /// <summary>
        /// Request scores just for this week.
        /// </summary>
        Weekly = 2,

        /// <summary>
        /// Request scores from today.
        /// </summary>
        Daily = 1
    }
}
