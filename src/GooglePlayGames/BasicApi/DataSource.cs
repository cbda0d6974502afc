namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Controls where we get data from when a load request is made.
    /// </summary>
    public enum DataSource
    {
        /// <summary>Reads the data from the cache, or the network.</summary>
        ReadCacheOrNetwork,

        /// <summary>Forces the data to be read from the network.</summary>
        ReadNetworkOnly
    }
}
