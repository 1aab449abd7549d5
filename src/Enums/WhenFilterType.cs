namespace Bratevik.WebApi.Enums
{
    using System.ComponentModel;

    /// <summary>
    /// When Filter Type
    /// </summary>
    public enum WhenFilterType
    {
        /// <summary>
        /// Creative Date
        /// </summary>
        [Description("Sub_Title_Creative_Date")]
        CreativeDate = 1,

        /// <summary>
        /// Event Date
        /// </summary>
        [Description("Sub_Title_Event_Date")]
        EventDate = 2,

        /// <summary>
        /// Comparison Date
        /// </summary>
        [Description("Sub_Title_Comparison_Date")]
        ComparisionDate = 3,

        /// <summary>
        /// Event Date2
        /// </summary>
        [Description("Sub_Title_Event_Date")]
        EventDate2 = 4,
    }
}
