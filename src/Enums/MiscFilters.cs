namespace Bratevik.WebApi.Enums
{
    /// <summary>
    /// Misc Filter Types
    /// </summary>
    public enum MiscFilters
    {
        /// <summary>
        /// Media Agency
        /// </summary>
        MediaAgency,

        /// <summary>
        /// Digital Premium
        /// </summary>
        DigitalPremium,

        /// <summary>
        /// Nielsen Area
        /// </summary>
        NielsenArea,

        /// <summary>
        /// Post Code
        /// </summary>
        Postcode
    }
}
