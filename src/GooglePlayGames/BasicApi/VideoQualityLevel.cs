namespace GooglePlayGames.BasicApi
{
    /// <summary>Describes the quality level of a video.  Higher reported latency means higher quality.</summary>
    public enum VideoQualityLevel
    {
        /// <summary>The quality of the capture is unknown.</summary>
        Unknown = -1,

        /// <summary>The quality is SD.  Reported latency of 133ms.</summary>
        SD,

        /// <summary>The quality is HD.  Reported latency of 166ms.</summary>
        HD,

        /// <summary>The quality is XHD.  Reported latency of 200ms.</summary>
        XHD,

        /// <summary>FullHD.  Reported latency of 233ms.</summary>
        FullHD
    }
}
