/*
 * Describes one portfolio creative for data-contract and binary serialization. Each DataMember
 * gives an explicit name equal to its property name, so the wire names stay fixed even if a
 * property is renamed. All members are plain settable values or collections with no logic, and
 * nothing is derived from anything else.
 */
using Bratevik.WebApi.Enums;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web;

namespace Bratevik.WebApi.Models
{
    [DataContract]
    [Serializable]
    public class PortfolioCreative
    {
        [DataMember(Name = "RecordNumber")]
        public string RecordNumber { get; set; }

        [DataMember(Name = "Medium")]
        public string Medium { get; set; }

        [DataMember(Name = "Brand")]
        public string Brand { get; set; }

        [DataMember(Name = "Product")]
        public string Product { get; set; }

        [DataMember(Name = "Country")]
        public string Country { get; set; }

        [DataMember(Name = "Title")]
        public string Title { get; set; }

        [DataMember(Name = "Description")]
        public string Description { get; set; }

        /// <summary>
        /// A non-nullable DateTime that is MinValue when unset, while LastRunDate can be null.
        /// </summary>
        [DataMember(Name = "FirstRunDate")]
        public DateTime FirstRunDate { get; set; }

        [DataMember(Name = "MediaVirtualDirectoryPath")]
        public string MediaVirtualDirectoryPath { get; set; }
       
        [DataMember(Name = "Category1")]
        public string Category1 { get; set; }

        [DataMember(Name = "Category2")]
        public string Category2 { get; set; }

        [DataMember(Name = "Category3")]
        public string Category3 { get; set; }

        [DataMember(Name = "Category4")]
        public string Category4 { get; set; }

        [DataMember(Name = "Category5")]
        public string Category5 { get; set; }

        [DataMember(Name = "Category6")]
        public string Category6 { get; set; }

        /// <summary>
        /// A nullable count kept separately from the string Length; null means no count was
        /// supplied, which is distinct from zero.
        /// </summary>
        [DataMember(Name = "LengthCount")]
        public int? LengthCount { get; set; }

        /// <summary>
        /// TagLine and Tagline are separate properties whose wire names differ only in case, so
        /// both are emitted and each must be set on its own.
        /// </summary>
        [DataMember(Name = "TagLine")]
        public string TagLine { get; set; }

        [DataMember(Name = "FileType")]
        public string FileType { get; set; }

        [DataMember(Name = "LastRunDate")]
        public DateTime? LastRunDate { get; set; }

        [DataMember(Name = "Company")]
        public string Company { get; set; }

        [DataMember(Name = "PublicationChannel")]
        public string PublicationChannel { get; set; }

        [DataMember(Name = "AdType")]
        public string AdType { get; set; }

        /// <summary>
        /// Holds a SourceEnum value and is serialized through the enum's own contract.
        /// </summary>
        [DataMember(Name = "SourceRef")]
        public SourceEnum SourceRef { get; set; }

        [DataMember(Name = "Length")]
        public string Length { get; set; }

        [DataMember(Name = "WebAddress")]
        public string WebAddress { get; set; }

        [DataMember(Name = "PageEquiv")]
        public string PageEquiv { get; set; }

        [DataMember(Name = "Thumbnail")]
        public string Thumbnail { get; set; }

        [DataMember(Name = "TargetPage")]
        public string TargetPage { get; set; }

        [DataMember(Name = "MediaAgency")]
        public string MediaAgency { get; set; }

        [DataMember(Name = "MediaAgencyGroup")]
        public string MediaAgencyGroup { get; set; }

        [DataMember(Name = "Postcode")]
        public string Postcode { get; set; }

        [DataMember(Name = "NielsenCode")]
        public string NielsenCode { get; set; }

        /// <summary>
        /// Holds CreativeOccurrence items rather than the CreativeOccurrenceMetaData type used by
        /// CreativeMetaData.
        /// </summary>
        [DataMember(Name = "PortfolioOccurrences")]
        public ICollection<CreativeOccurrence> PortfolioOccurrences { get; set; }

        [DataMember(Name = "StaticDynamic")]
        public string StaticDynamic { get; set; }

        [DataMember(Name = "KeyFrames")]
        public string KeyFrames { get; set; }

        [DataMember(Name = "FrameCount")]
        public int? FrameCount { get; set; }

        /// <summary>
        /// The wire name keeps exactly this spelling, so clients that read this field depend on it
        /// as written.
        /// </summary>
        [DataMember(Name = "AvaliableFileTypes")]
        public ICollection<SourceFileListing> AvaliableFileTypes { get; set; }
        /// <summary>
        /// Kept separately from Thumbnail; the two are set independently and are not derived from
        /// each other.
        /// </summary>
        [DataMember(Name = "ThumbnailUrl")]
        public string ThumbnailUrl { get; set; }
        [DataMember(Name = "Incentives")]
        public string Incentives { get; set; }
        [DataMember(Name = "AdVersion")]
        public string AdVersion { get; set; }
        [DataMember(Name = "Tagline")]
        public string Tagline { get; set; }
		
        [DataMember(Name = "LandingPage")]
        public string LandingPage { get; set; }

        [DataMember(Name = "Translations")]
        public ICollection<Translation> Translations { get; set; }

        [DataMember(Name = "CustomFields")]
        public ICollection<CustomField> CustomFields { get; set; }
    }
}
