namespace Bratevik.WebApi.Enums
{
    using System.ComponentModel;

    /// <summary>
    /// Medium Enumeration
    /// </summary>
    public enum SourceEnum
    {
        /// <summary>
        /// Enum indicating absence of medium type filter information
        /// </summary>  
        [Description("UnSpecified")]
        UnSpecified  = -1,

        /// <summary>
        /// Television
        /// </summary>   
        [Description("Television")]
        Television = 1,

        /// <summary>
        /// Television
        /// </summary>
        TV = 1,

        /// <summary>
        /// Radio
        /// </summary>
        [Description("Radio")]
        Radio = 2,

        /// <summary>
        /// Press
        /// </summary>
        [Description("Press")]
        Press = 3,

        /// <summary>
        /// Print is an alias of Press, just as TV is an alias of Television. The value 3 therefore
        /// has two names. Enum.ToString and Enum.GetName do not define which of the two names they
        /// return. Enum.GetValues lists 3 twice. Only the Press field carries a Description, so a
        /// lookup that goes through the name Print finds no Description. Parsing "Print" gives a
        /// value equal to Press.
        /// </summary>
        Print = 3,

        /// <summary>
        /// Outdoor
        /// </summary>
        [Description("Outdoor")]
        Outdoor = 4,

        /// <summary>
        /// Internet
        /// </summary>
        [Media("Websites", "Digital")]
        [Description("Internet")]
        Internet = 5,

        /// <summary>
        /// Inserts are not considered for the Digital module 
        /// </summary>
        [Description("Inserts Press")]
        InsertsPress = 6,

        /// <summary>
        /// Cinema
        /// </summary>
        [Description("Cinema")]
        Cinema = 7,

        /// <summary>
        /// Non Traditional
        /// </summary>
        [Description("Non-Traditional")]
        NonTraditional = 8,

        /// <summary>
        /// DirectMail
        /// </summary>
        [Description("Direct Mail")]
        DirectMail = 10,

        /// <summary>
        /// Point of Sale
        /// </summary>
        [Description("Point Of Sale")]
        PointOfSale = 12,

        /// <summary>
        /// Shop
        /// </summary>
        [Description("Shop View")]
        ShopView = 13,

        /// <summary>
        /// WebsiteSnapShot
        /// </summary>
        [Description("Website Snapshot")]
        WebsiteSnapshot = 14,

        /// <summary>
        /// DigitalVideo
        /// </summary>
        [Description("Digital Video")]
        DigitalVideo = 15,

        /// <summary>
        /// BrandActivation
        /// </summary>
        [Description("Brand Activation")]
        BrandActivation = 16,

        /// <summary>
        /// SocialMedia
        /// </summary>
        [Description("Social Media")]
        SocialMedia = 17,

        /// <summary>
        /// Mobile
        /// </summary>
        [Description("Mobile")]
        Mobile = 18,

        /// <summary>
        /// Viral
        /// </summary>
        [Description("Viral")]
        Viral = 19,

        /// <summary>
        /// ECommerce
        /// </summary>
        [Description("ECommerce")]
        ECommerce = 20,

        /// <summary>
        /// Social Network
        /// </summary>
        [Description("Social")]
        Social = 21
    }
}
