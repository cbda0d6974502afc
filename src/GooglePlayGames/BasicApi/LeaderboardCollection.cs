namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Specifies which leaderboard collection is being requested.  The
    /// collection represents whether or not a leaderboard is socially
    /// visible or not.
    /// </summary>
    public enum LeaderboardCollection
    {
        /// <summary>
        /// Social leaderboards contain times from social friends.
        /// </summary>
        Social = 2,

        /// <summary>
        /// The public leaderboards are for all players of the game,
        /// not just social friends.
        /// </summary>
        Public = 1
    }
}
