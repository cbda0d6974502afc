namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Indicates a user's gender.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Indicates that the user's gender is not known.
        /// </summary>
        Unknown,

        /// <summary>
        /// Indicates that the user is male.
        /// </summary>
        Male,

        /// <summary>
        /// Indicates that the user is female.
        /// </summary>
        Female
    };
}
