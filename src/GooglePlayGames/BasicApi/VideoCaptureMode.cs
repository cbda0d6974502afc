namespace GooglePlayGames.BasicApi
{
    /// <summary>Describes the some properties of a video capture.</summary>
    public enum VideoCaptureMode
    {
        /// <summary>Used when query for the capture mode is unknown.</summary>
        Unknown = -1,

        /// <summary>Video is saved to a file.</summary>
        File,

        /// <summary>Video is streamed.</summary>
        Stream
    }
}
