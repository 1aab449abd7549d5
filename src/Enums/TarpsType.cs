namespace Bratevik.WebApi.Enums
{
    /// <summary>
    /// Media evaluation types for Tracking and Spend data
    /// </summary>
    public enum TarpsType
    {
        /// <summary>
        /// The tarps type standard
        /// </summary>
        Standard = 0,

        /// <summary>
        /// The tarps type contact
        /// </summary>
        Contact = 1
    }
}
