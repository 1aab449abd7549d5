/*
 * Describes one creative as a binary-serializable record of descriptive strings, recorded dates
 * and a duration, with nested media files, occurrences, translations and custom fields. Nothing is
 * computed here, so each value is exactly what the producer assigned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web;

namespace Bratevik.WebApi.Models
{
    [Serializable]
    public class CreativeMetaData
    {
        public string CreativeReference { get; set; }
        public string Media { get; set; }
        public string Category1 { get; set; }
        public string Category2 { get; set; }
        public string Category3 { get; set; }
        public string Category4 { get; set; }
        public string Category5 { get; set; }
        public string Category6 { get; set; }
        public string AdClass { get; set; }
        public string AdvertisingSite { get; set; }
        public string TargetPage { get; set; }
        public string BannerFormat { get; set; }
        public string Brand { get; set; }
        public string Product { get; set; }
        public string Country { get; set; }
        public string Title { get; set; }
        public string StoryLine { get; set; }
        public string Description { get; set; }
        public string AdType { get; set; }
        public string Advertiser { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so an unset value is DateTime.MinValue, while LastRecordedDate
        /// stays null when unset.
        /// </summary>
        public DateTime FirstRecordedDate { get; set; }
        public DateTime? LastRecordedDate { get; set; }
        /// <summary>
        /// Null means no duration was supplied, which is distinct from zero.
        /// </summary>
        public int? Duration { get; set; }
        public string Postcode { get; set; }
        public string NielsenCode { get; set; }
        public string MediaAgency { get; set; }
        public string MediaAgencyGroup { get; set; }
        public string Channel { get; set; }
        public string StaticDynamic { get; set; }
        public string Incentives { get; set; }
        public string Version { get; set; }
        public string EndLine { get; set; }
        public string PageEquivalent { get; set; }
        public CreativeMediaFiles MediaFiles { get; set; }
        /// <summary>
        /// Each occurrence formats its own dates with the culture it was constructed with, so
        /// entries in one collection can format dates differently.
        /// </summary>
        public ICollection<CreativeOccurrenceMetaData> CreativeOccurrences { get; set; }
        public string LandingPage { get; set; }
		
        public ICollection<Translation> Translations { get; set; }

        public ICollection<CustomField> CustomFields { get; set; }

        public string CreativeUrl { get; set; }
    }
}
