using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
/// <summary>
/// Creative occurring in a creative search, e.g. the search result itself.
/// 
/// Note the occurrences will be grouped togther and the Occurences will be represented with the CreativeOccurrences the first time it happens.
/// 
/// a CreativeOccurrence represents the first occurence of the creative / occurence pair.
/// 
/// derieved from NetxSearch CustomizableProps class.
/// </summary>
/// 

namespace Bratevik.WebApi.Models
{
    /// <summary>
    /// Several property names here, including the lower-case ones, are used as string keys in
    /// GlobalParamHelper.PropertyMappings and IgnorePropList. Renaming one changes how it is mapped
    /// or whether it is ignored.
    /// </summary>
    [Serializable]
    public class CreativeOccurrence
    {
        #region Creative Occurrence Properties

        /// <summary>
        /// the occurence media, e.g. PublicationCahnnel or OutOfHomeMedia 
        /// </summary>
        [JsonProperty]
        public string PublicationChannel { get; set; }

        /// <summary>
        /// Used for the Accuride and the Clients VO.
        /// 
        /// </summary>
        [Required]
        [JsonProperty]
        public DateTime OccurenceDate { get; set; }

        /// <summary>
        /// Cost1 is for UK/GB region data.
        /// 
        /// There is a CostField enum 
        /// </summary>
        [JsonProperty]
        public double? Cost1 { get; set; }

        /// <summary>
        /// Cost2 is for US data.
        /// </summary>
        [JsonProperty]
        public double? Cost2 { get; set; }

        /// <summary>
        /// Cost3 is for Europe data.
        /// 
        /// There is a CostField enum 
        /// </summary>
        [JsonProperty]
        public double? Cost3 { get; set; }



        /// <summary>
        /// The name of the Previous Programme in which this CreativeOccurence appeared.
        /// </summary>
        [JsonProperty]
        public string PreviousProgramme { get; set; }

        /// <summary>
        /// The name of the Next Programme in which this CreativeOccurence appeared.
        /// </summary>
        [JsonProperty]
        public string NextProgramme { get; set; }

        /// <summary>
        /// Defines the Banner (Creative) Size, e.g. "A3Island". </summary>
        /// <remarks>Derived from KeyFrame.Format. </remarks>
        [JsonProperty]
        public string BannerSize { get; set; }

        /// <summary>
        /// Defines the type of banner that the search uses. 
        /// </summary>
        [JsonProperty]
        public string BannerType { get; set; }

        /// <summary>
        /// Impressions represetns an opportunity to appear in a Native,Desktop or Mobile Internet Creative.
        /// </summary>
        [JsonProperty]
        public double? Impressions { get; set; }

        /// <summary>
        /// A percentage indicating that this creative is found on a web page.
        /// </summary>
        [JsonProperty]
        public double? PercentageFound { get; set; }

        /// <summary>
        /// The name of the web category in which the creative appears.
        /// </summary>
        [JsonProperty]
        public string WebCategory { get; set; }


        /// <summary>
        /// The channel section, determines the location - CategoryPresence.
        /// 
        /// Nielsen section will be set for CategoryPresence.SectorsCenter eg. Sectors
        /// Otherwise Nielsen broadsheet/tabloid section is set for all other CategoryPresences.
        /// </summary>
        [JsonProperty]
        public string Section { get; set; }

        /// <summary>
        /// if it is Colour or Black and White, has the key frame content color.    
        /// </summary>
        [JsonProperty]
        public string Colourbw { get; set; }

        /// <summary>
        /// The name of the Publisher/Broadcaster of the media.
        /// </summary>
        [JsonProperty]
        public string Publisher { get; set; }
        
        /// <summary>
        /// Gets or sets the publication type.
        /// </summary>
        /// <value>
        /// The publication type.
        /// </value>
        [JsonProperty]
        public string PublicationType { get; set; }
        
        /// <summary>
        /// Gets or sets the publication half.
        /// </summary>
        /// <value>
        /// The publication half.
        /// </value>
        [JsonProperty]
        public string PublicationHalf { get; set; }

        /// <summary>
        /// Gets or sets the publication group.
        /// </summary>
        /// <value>
        /// The publication group.
        /// </value>
        [JsonProperty]
        public string PublicationGroup { get; set; }

        /// <summary>
        /// Gets or sets the publication quarter.
        /// </summary>
        /// <value>
        /// The publication quarter.
        /// </value>
        [JsonProperty]
        public string PublicationQuarter { get; set; }

        /// <summary>
        /// The OEG indicates the position (left/right)
        /// 
        /// </summary>
        [JsonProperty]
        public string OEG { get; set; }

        /// <summary>
        /// The top of bottom half of a tabloid page (top/bottom)
        /// 
        /// </summary>
        [JsonProperty]
        public string TB { get; set; }

        /// <summary>
        /// The left/right page on a page.(left/right)
        /// 
        /// </summary>
        [JsonProperty]
        public string LRPage { get; set; }

        /// <summary>
        /// Represents the position of the creative, a combination of OEG, TB and LRPage 
        /// </summary>
        public string Position
        {
            get
            {
                // Empty unless OEG has a value. TB and LRPage may still be null, and string.Format
                // renders null as nothing, e.g. "left :  : ".
                if (!string.IsNullOrEmpty(OEG))
                    return string.Format("{0} : {1} : {2}", OEG, TB, LRPage);
                else
                    return string.Empty;

            }
        }

        /// <summary>
        /// A comma delimited list of pagenumbers, indicating the page numbers the creative appeared on.
        /// </summary>
        [JsonProperty]
        public string PageNo { get; set; }

        /// <summary>
        /// Gets or sets the totpages.
        /// </summary>
        /// <value>
        /// The totpages.
        /// </value>
        [JsonProperty]
        public int? Totpages { get; set; }

        /// <summary>
        /// Represents the page number the creative appeared on in the format PageNo / TotPages
        /// </summary>
        public string PageNumber
        {
            get
            {
                // Split always returns at least one element, so First() below cannot throw once
                // PageNo is non-empty.
                if (!string.IsNullOrEmpty(PageNo))
                {
                    // Numeric entries sort ascending and come before non-numeric ones, which are
                    // treated as int.MaxValue and then ordered by text. Example: "12,3,A" gives 3,
                    // 12, A. int.TryParse accepts surrounding spaces, so " 3" sorts as 3 but is
                    // returned with its space.
                    string[] pnList = PageNo.Split(',').OrderBy(p => int.TryParse(p, out int n) ? n : int.MaxValue).ThenBy(p => p).ToArray();
                    if (Totpages != null)
                    {
                        int i = 0;
                        // The total is appended only when the lowest page parses and is strictly
                        // less than Totpages. With PageNo "5,2", Totpages 10 gives "2 / 10", but
                        // Totpages 2 gives just "2".
                        if (int.TryParse(pnList.First(), out i) && i < Totpages)
                            return pnList.First() + " / " + Totpages.ToString();
                        else
                            return pnList.First();
                    }
                    // Totpages is null here, so only the lowest page is returned.
                    return pnList.First();
                }
                else
                    return string.Empty;

            }
        }

        /// <summary>
        /// A channels view of the amount of space the creative occupies, a percentage, usually displayed in cm2.
        /// </summary>
        [JsonProperty]
        public string Space { get; set; }

        /// <summary>
        /// Gets or sets the computed volume.
        /// </summary>
        /// <value>
        /// The computed volume.
        /// </value>
        [JsonProperty]
        public double? ComputedVolume { get; set; }

        #region Radio properties

        /// <summary>
        /// Gets or sets the d day part.
        /// </summary>
        /// <value>
        /// The day part.
        /// </value>
        [JsonProperty]
        public string DayPart { get; set; }
        #endregion



        #endregion

        #region OOH specific properties

        /// <summary>
        /// Derived from OccurenceDate and formatted with the current thread culture, so the
        /// serialized text depends on the server culture. There is no setter, so deserializing
        /// ignores this value.
        /// </summary>
        [JsonProperty]
        public string EventDate
        {
            get { return OccurenceDate.ToShortDateString(); }
        }


        [JsonProperty]
        public string EventTime
        {
            get { return OccurenceDate.ToShortTimeString(); }
        }

        /// <summary>
        /// The lower-case name is the key "pageEquiv" in GlobalParamHelper.PropertyMappings, which
        /// maps it to PageEquivalent.
        /// </summary>
        [JsonProperty]
        public string pageEquiv { get; set; }


        #endregion



        #region Radio Specific 

        /// <summary>
        /// Represents the position in ad break as a decimal for ordering purposes.
        /// 
        /// This is the internal data representation of PositionInAdBreak which governs what is displayed to the client.
        /// </summary>
        [JsonProperty]
        public string positionblock { get; set; }



        /// <summary>
        /// This is the internal data representation of SpotsInAdBreak which governs what is displayed to the client.
        /// </summary>
        [JsonProperty]
        public string numberblock { get; set; }


        /// <summary>
        /// This is the internal data representation of GfkAdBreak which governs what is displayed to the client.
        /// </summary>
        [JsonProperty]
        public string blockcode { get; set; }




        #endregion
    }
}
