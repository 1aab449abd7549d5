namespace Bratevik.WebApi.Enums
{
    using System.ComponentModel;

    /// <summary>
    /// Keyword Types
    /// </summary>
    public enum KeywordTypes : short
    {
        /// <summary>
        /// Translations
        /// </summary>
        [Description("Label_Keyword_Translations")]
        Translations = 1,

        /// <summary>
        /// Title
        /// </summary>
        [Description("Label_Keyword_Title")]
        Title = 2,

        /// <summary>
        /// FlashReport
        /// </summary>
        [Description("Label_Keyword_AnalysisReport")]
        FlashReport = 3,

        /// <summary>
        /// CreativeID
        /// </summary>
        [Description("Label_Keyword_CreativeID")]
        CreativeID = 4,

        /// <summary>
        /// AdvertiserDetails
        /// </summary>
        [Description("Label_Keyword_Advertiser")]
        AdvertiserDetails = 5,

        /// <summary>
        /// CategoryDetails
        /// </summary>
        [Description("Label_Keyword_Category")]
        CategoryDetails = 6,

        /// <summary>
        /// MediaOutlet
        /// </summary>
        [Description("Label_Keyword_MediaOutlet")]
        MediaOutlet = 7,

        /// <summary>
        /// EndLine
        /// </summary>
        [Description("Label_Keyword_EndLine")]
        EndLine = 8,

        /// <summary>
        /// AdText
        /// </summary>
        [Description("Label_Keyword_AdText")]
        AdText = 9,

        /// <summary>
        /// Post
        /// </summary>
        [Description("Label_Keyword_Post")]
        Post = 10,

        /// <summary>
        /// Company
        /// </summary>
        [Description("Label_Keyword_Company")]
        Company = 11,

        /// <summary>
        /// Brand
        /// </summary>
        [Description("Label_Keyword_Brand")]
        Brand = 12,

        /// <summary>
        /// Product
        /// </summary>
        [Description("Label_Keyword_Product")]
        Product = 13,

        /// <summary>
        /// Sector
        /// </summary>
        [Description("Label_Keyword_Sector")]
        Sector = 14,

        /// <summary>
        /// Market
        /// </summary>
        [Description("Label_Keyword_Market")]
        Market = 15,

        /// <summary>
        /// SubMarket
        /// </summary>
        [Description("Label_Keyword_SubMarket")]
        SubMarket = 16,

        /// <summary>
        /// StyleAttribute
        /// </summary>
        [Description("Label_Keyword_StylesAttributes")]
        StylesAttribute = 17,

        /// <summary>
        /// Tags
        /// </summary>
        [Description("Label_Keyword_Tags")]
        Tags = 18,

        /// <summary>
        /// BrandDetails
        /// </summary>
        [Description("Label_Keyword_Brand")]
        BrandDetails = 19,
    }
}
