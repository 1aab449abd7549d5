namespace Bratevik.WebApi.Enums
{
    /// <summary>
    /// Search Mode Types
    /// </summary>
    public enum SearchMode
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown,

        /// <summary>
        /// Creative only
        /// </summary>
        Creative,

        /// <summary>
        /// Spend only
        /// </summary>
        Spend,

        /// <summary>
        /// Tracking Creatives only
        /// </summary>
        CreativeTracking,

        /// <summary>
        /// Tracking and spend Creatives
        /// </summary>
        CreativeTrackingAndSpend,

        /// <summary>
        /// Normal search
        /// </summary>
        Normal
    }
}
