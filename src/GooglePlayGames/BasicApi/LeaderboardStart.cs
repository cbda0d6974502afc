namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Specifies where to start pulling scores from for the leaderboard.
    /// </summary>
    public enum LeaderboardStart
    {
        /// <summary>
        /// Request scores starting from the best.
        /// </summary>
        TopScores = 1,

        /// <summary>
        /// Request scores starting from the player's rank.
        /// </summary>
        PlayerCentered = 2
    }
}
