namespace GooglePlayGames.BasicApi
{
    /// <summary>Describes a state of the capture overlay.</summary>
    public enum VideoCaptureOverlayState
    {
        /// <summary>The overlay has been shown.</summary>
        Shown = 1,

        /// <summary>The capture has started.</summary>
        Started,

        /// <summary>The capture has stopped.</summary>
        Stopped,

        /// <summary>The overlay has been dismissed.</summary>
        Dismissed,

        /// <summary>Used when the state of the overlay is unknown.</summary>
        Unknown = -1
    }
}
