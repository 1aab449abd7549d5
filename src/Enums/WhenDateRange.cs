namespace Bratevik.WebApi.Enums
{
    using System.ComponentModel;

    /// <summary>
    /// The date range type from the when search descriptions
    /// </summary>
    public enum WhenDateRange
    {
        /// <summary>
        ///  days (no need for value)
        /// </summary>
        [Description("Label_WhenDescription_Day")]
        Days = 0,

        /// <summary>
        ///  weeks (datepart parameter value: ww | week)
        /// </summary>
        [Description("Label_WhenDescription_Week")]
        Weeks = 1,

        /// <summary>
        /// months (datepart parameter value: mm | month)
        /// </summary>
        [Description("Label_WhenDescription_Month")]
        Months = 2,

        /// <summary>
        /// Quarter (datepart parameter value: qq | quarter)
        /// </summary>
        [Description("Label_WhenDescription_Quarter")]
        Quarter = 4,

        /// <summary>
        /// years (datepart parameter value: yy | year)
        /// </summary>
        [Description("Label_WhenDescription_Year")]
        Years = 3
    }
}
