namespace Bratevik.WebApi.Models
{
    /// <summary>
    /// The Definitions class
    /// </summary>
    public static class Definitions
    {
        /// <summary>
        /// Application Keys Subclass
        /// </summary>
        public static class AppKeys
        {
            /// <summary>
            /// The creative metadata API
            /// </summary>
            public const string CreativeMeatadataApi = "CreativeMeatadataApi";

            /// <summary>
            /// The creative details API
            /// </summary>
            public const string CreativeDetailsApi = "CreativeDetailsApi";

            /// <summary>
            /// The spend data API
            /// </summary>
            public const string SpendDataApi = "SpendDataApi";

            /// <summary>
            /// The site pass phrase
            /// </summary>
            public const string SitePassPhrase = "SitePassPhrase";

            /// <summary>
            /// The public key
            /// </summary>
            public const string PublicKey = "PublicKey";

            /// <summary>
            /// The site identifier
            /// </summary>
            public const string SiteId = "SiteId";

            /// <summary>
            /// The maximum last creative days
            /// </summary>
            public const string MaxLastCreativeDays = "MaxLastCreativeDays";

            /// <summary>
            /// The maximum spend days
            /// </summary>
            public const string MaxSpendDays = "MaxSpendDays";

            /// <summary>
            /// The creative identifier API
            /// </summary>
            public const string CreativeIdApi = "CreativeIdApi";

            /// <summary>
            /// The media files zipped API
            /// </summary>
            public const string MediaFilesZippedApi = "MediaFilesZippedApi";

            /// <summary>
            /// The Advertiser Search API
            /// </summary>
            public const string AdvertiserSearchApi = "AdvertiserSearchApi";

            /// <summary>
            /// Application Mode
            /// </summary>
            public const string ApplicationMode = "ApplicationMode";

            /// <summary>
            /// The base media web URL
            /// </summary>
            public const string BaseMediaWebUrl = "BaseWebMediaUrl";
        }

        /// <summary>
        /// The Connection strings
        /// </summary>
        public static class ConnectionStrings
        {
            /// <summary>
            /// The API service connection string
            /// </summary>
            public const string ApiServiceConnectionString = "apiService";
        }

        /// <summary>
        /// Constants defining key header fields passed in to custom headers.
        /// </summary>
        public static class CustomHeaders
        {
            /// <summary>
            /// The user web API key
            /// </summary>
            public const string UserWebApiKey = "X-UserWebApiKey";

            /// <summary>
            /// The user current site
            /// </summary>
            public const string UserCurrentSite = "X-UserCurrentSite";

            /// <summary>
            /// The management database
            /// </summary>
            public const string ManagementDb = "X-ManagementDatabase";
        }
    }
}
