using Bratevik.WebApi.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bratevik.WebApi.Models
{

    /// <summary>
    /// A listing of a localised media file.
    /// </summary>
    public class MediaFileListing
    {
        /// <summary>
        /// Gets or sets the full path to the localised media file.
        /// </summary>
        /// <value>
        /// The full path.
        /// </value>
        public string FullPath { get; set; }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>A hash code for the current <see cref="T:System.Object" />.</returns>
        public override int GetHashCode()
        {
            // Delegates to object's reference-based hash, and Equals is not overridden. Two
            // listings with the same FullPath therefore count as distinct in sets and dictionary
            // keys.
            return base.GetHashCode();
        }

        /// <summary>
        /// Returns a string that represents the full path
        /// </summary>
        /// <returns>A string that represents the current <see cref="T:System.Object" />.</returns>
        public override string ToString()
        {
            // A null FullPath is rendered as an empty string rather than null.
            return FullPath ?? "";
        }

    }



    public class CreativeParam : Param
    {
        /// <summary>
        /// Gets or sets the creative start date.
        /// </summary>
        /// <value>
        /// The creative start date.
        /// </value>
        public DateTime? CreativeStartDate { get; set; }


        /// <summary>
        /// Gets or sets the creative end date.
        /// </summary>
        /// <value>
        /// The creative end date.
        /// </value>
        public DateTime? CreativeEndDate { get; set; }


        /// <summary>
        /// Gets or sets the event start date.
        /// </summary>
        /// <value>
        /// The event start date.
        /// </value>
        public DateTime? EventStartDate { get; set; }


        /// <summary>
        /// Gets or sets the event end date.
        /// </summary>
        /// <value>
        /// The event end date.
        /// </value>
        public DateTime? EventEndDate { get; set; }


        /// <summary>
        /// Gets or sets the advertisers and/or products.
        /// </summary>
        /// <value>
        /// The advertisers.
        /// </value>
        public List<AdvertiserBrandProdParam> Advertisers { get; set; }


        /// <summary>
        /// Gets or sets the sectors.
        /// </summary>
        /// <value>
        /// The sectors.
        /// </value>
        public List<CategoryHeirarchy> Sectors { get; set; }


        /// <summary>
        /// Gets or sets the medium.
        /// </summary>
        /// <value>
        /// The medium that was asked for.
        /// </value>
        public List<SourceEnum> Medium { get; set; }

    }

    /// <summary>
    /// Parameter object used for obtaining the response creative details
    /// </summary>
    public class CreativeDetailsParam : Param
    {
        /// <summary>
        /// Gets or sets the creative identifier.
        /// </summary>
        /// <value>
        /// The creative identifier.
        /// </value>
        public string CreativeID { get; set; }
    }
    /// <summary>
    /// Inherits CreativeID, so the occurrence range always applies to a single creative. Either
    /// date may be left null.
    /// </summary>
    public class CreativeOccurrenceParam : CreativeDetailsParam
    {
        /// <summary>
        /// Gets or sets the occurrence start date.
        /// </summary>
        /// <value>
        /// The occurrence start date.
        /// </value>
        public DateTime? OccurrenceStartDate { get; set; }


        /// <summary>
        /// Gets or sets the occurrence end date.
        /// </summary>
        /// <value>
        /// The occurrence end date.
        /// </value>
        public DateTime? OccurrenceEndDate { get; set; }
    }

    [Serializable]
    public class SearchFilters
    {
        #region Unwrapped from WebVOTypes.ts
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public List<WhenFilterOptions> WhenFilterOptions { get; set; }
        public List<string> AdvertiserHierarchies { get; set; }
        public List<string> BrandHierarchies { get; set; }
        public List<string> RegionHierarchies { get; set; }
        public string OrderBy { get; set; }

        public List<KeywordTypes> KeyWordCategories { get; set; }
        public string KeywordSearchTerm { get; set; }
        public string KeywordRawTerm { get; set; }
        public List<string> KeywordTokens { get; set; }
        public List<MediaSelectedFilter> MediaTypes { get; set; }
        public List<string> CategoryHierarchies { get; set; }
        /// <summary>
        /// This is the enum, while Search.ApplicationMode is an int. BuildSearch casts the enum
        /// when filling that field.
        /// </summary>
        public ApplicationMode ApplicationMode { get; set; }
        public string GroupBy { get; set; }
        /// <summary>
        /// Allows similar searches to be named differently.
        /// 
        /// The SearchMode can be passed in on a search param to indicate what kind of 
        /// search we are doing. eg. Creative, Place, Sectors, Normal, Internet etc. 
        /// </summary>
        public int SearchMode { get; set; }
        public List<string> CreativeIds { get; set; }
        public AdListingOptions AdListingOptions { get; set; }
        public int? SiteID { get; set; }
        public bool AllowDigitalPremium { get; set; }
        public List<SkuAlertFilter> SkuAlertFilters { get; set; }
        public SiteDetailValueFilterModelSettings SiteDetailValueFilterModelSettings { get; set; }

        public TarpsType TarpType { get; set; }

        #endregion
    }

    [Serializable]
    public class AdListingOptions
    {
        public List<int> FieldList { get; set; }
        /// <summary>
        /// The list is created here so FieldList is not null after construction. Json.NET by
        /// default fills this existing list, but an explicit JSON null still replaces it with null.
        /// </summary>
        public AdListingOptions()
        {
            FieldList = new List<int>(); 
        }
    }
    [Serializable]
    public class SkuAlertFilter
    {
        public int SkuId { get; set; }
        public decimal Threshold { get; set; }
        public bool CheckAbove { get; set; }
    }

    [Serializable]
    public class SiteDetailValueFilterModelSettings
    {

        private bool _filterBySiteDetailValues;

        public SiteDetailValueFilterModelSettings()
        {
        }

        /// <summary>
        /// Only this constructor sets SiteDetailValueMediaTypes, to Internet and Social. After the
        /// parameterless constructor it stays null.
        /// </summary>
        public SiteDetailValueFilterModelSettings(List<SiteDetailsValueFilterSettings> siteDetailsValueFilters, List<SerializableKeyValuePair<string, List<string>>> preFormattedSiteDetailsValueFilters)
        {
            SiteDetailsValueFilters = siteDetailsValueFilters;
            PreFormattedSiteDetailsValueFilters = preFormattedSiteDetailsValueFilters;
            SiteDetailValueMediaTypes = new List<SourceEnum>{SourceEnum.Internet, SourceEnum.Social};
        }


        public List<SiteDetailsValueFilterSettings> SiteDetailsValueFilters { get; set; }


        public List<SerializableKeyValuePair<string, List<string>>> PreFormattedSiteDetailsValueFilters { get; set; }

        /// <summary>
        /// This is a helper property as DPS will be able to check if bool is true first
        /// FALSE if the List PreFormattedSiteDetailsValueFilters is null, AND if not also that it contains something.
        /// </summary>
        public bool FilterBySiteDetailValues
        {

            // Computed on every read from PreFormattedSiteDetailsValueFilters, so the result
            // follows the list and not any value assigned through the setter.
            get { return (PreFormattedSiteDetailsValueFilters != null) && PreFormattedSiteDetailsValueFilters.Any(); }
            set { _filterBySiteDetailValues = value; }
        }

        /// <summary>
        /// New in vNext. 
        /// 
        /// The media types used for a SiteDetailValue advert set type.
        /// </summary>
        public List<SourceEnum> SiteDetailValueMediaTypes { get; set; }
    }

    [Serializable]
    public class SiteDetailsValueFilterSettings : ISiteDetailsValueFilters
    {
        public SiteDetailsValueFilterSettings()
        {
        }

        public SiteDetailsValueFilterSettings(SiteDetailValueType siteDetailValueType, bool siteFilterIsEnabled, List<SerializableKeyValuePair<int, int>> siteDetailValues)
        {
            SiteFilterIsEnabled = siteFilterIsEnabled;
            SiteDetailValueType = siteDetailValueType;
            SiteDetailValues = siteDetailValues;
        }
        /// <summary>
        /// Marker to indicate if DPS should check the harvested SiteDetailValues
        /// </summary>
        public bool SiteFilterIsEnabled { get; set; }

        /// <summary>
        /// e.g. Demographic
        /// </summary>
        public SiteDetailValueType SiteDetailValueType { get; set; }

        /// <summary>
        /// List of e.g. ( 245, 278... ) which signify 245 : Demographic Values "18-44ABC1"
        /// </summary>
        public List<SerializableKeyValuePair<int, int>> SiteDetailValues { get; set; }
    }


    /// <summary>
    /// Unlike KeyValuePair, whose Key and Value are read-only, this type has a public parameterless
    /// constructor and setters. That lets serializers that populate objects through setters write
    /// and read it back.
    /// </summary>
    [Serializable]
    public class SerializableKeyValuePair<TKey, TValue>
    {
        /// <summary>
        /// Serializers that create the object before setting its properties need this constructor.
        /// </summary>
        public SerializableKeyValuePair()
        {

        }

        public SerializableKeyValuePair(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; set; }

        public TValue Value { get; set; }
    }

    /// <summary>
    /// Escenic Adbroker search from passed in Search parameters.
    /// </summary>
    public class Search
    {

        #region Unwrapped from WebVOTypes.ts

        public int SearchID { get; set; }

        public int SearchVersion { get; set; }

        public int TotalCount { get; set; }
        public bool ActiveCompanies { get; set; }
        public bool IncludeExtraInfo { get; set; }
        public bool IncludeOccurances { get; set; }
        public int AdvertiserFilterLevel { get; set; }
        public bool RemoveDuplicates { get; set; }
        public bool IsFirstRun { get; set; }
        public bool IsTotalCountOnly { get; set; }
        public bool IsAlert { get; set; }
        /// <summary>
        /// Stored as an int, unlike SearchFilters.ApplicationMode, so callers cast the
        /// ApplicationMode enum when filling it.
        /// </summary>
        public int ApplicationMode { get; set; }
        public int SearchMode { get; set; }
        public SearchFilters Filters { get; set; }
        #endregion

        #region Extra Query Information

        public int Skip { get; set; }
        public int Take { get; set; }
        public int SkipGroups { get; set; }
        public int TopGroups { get; set; }
        public bool IsScheduleData { get; set; }
        public string Database { get; set; }
        #endregion

    }


    public class CreativeSearch
    {
        public int SiteId { get; set; }

        public bool includeOccurrences { get; set; }
        public string Id { get; set; }
        public string TarpDemographics { get; set; }
        public string Regions { get; set; }
        public string CVtype { get; set; }
        public string CvReach { get; set; }
        public bool AllowDigitalPremium { get; set; }
        public TarpsType TarpsType { get; set; }
        public DateTime? TarpDateFrom { get; set; }
        public DateTime? TarpDateTo { get; set; }
    }


    [Serializable]
    public class SpendMetaData
    {
        public string Date { get; set; }
        public string Media { get; set; }
        public string Advertiser { get; set; }
        public List<ChannelSpendMetaData> ChannelSpendList { get; set; }

    }

    [Serializable]
    public class ChannelSpendMetaData
    {
        public decimal NetSpend { get; set; }
        public string MediaChannel { get; set; }
    }
}
