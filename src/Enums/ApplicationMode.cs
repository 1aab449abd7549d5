namespace Bratevik.WebApi.Enums
{
    /// <summary>
    /// The kind of installation the service runs for (the ApplicationMode setting)
    /// </summary>
    public enum ApplicationMode
    {
        /// <summary>
        /// Default
        /// </summary>
        Default,

        /// <summary>
        /// Escenic
        /// </summary>
        Escenic,

        /// <summary>
        /// Portfolio Germany
        /// </summary>
        PortfolioGermany,

        /// <summary>
        /// Portfolio Germany with the media filters of the client's site
        /// </summary>
        PortfolioGermanyMedia
    }
}
