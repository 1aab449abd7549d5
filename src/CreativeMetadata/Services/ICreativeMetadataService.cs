namespace Bratevik.WebApi.CreativeMetadata.Services
{
    using System;
    using System.Collections.Generic;
    using DAL.Models;
    using Enums;
    using Ionic.Zip;
    using Models;

    /// <summary>
    /// Responsible for getting the creatives, their occurrences and media files from the Portfolio service.
    /// </summary>
    public interface ICreativeMetadataService
    {
        DateTime CreativeStartDate { get; set; }

        DateTime CreativeEndDate { get; set; }

        DateTime? OccurrenceStartDate { get; set; }

        DateTime? OccurrenceEndDate { get; set; }

        /// <summary>
        /// Gets the number of creatives the last search found.
        /// </summary>
        int TotalCount { get; set; }

        List<AdvertiserBrandProdParam> Advertiser { get; set; }

        List<CategoryHeirarchy> Sector { get; set; }

        List<SourceEnum> Medium { get; set; }

        List<CreativeMetaData> GetCreativeMetadata(License license, int page);

        IEnumerable<string> GetCreativeRecordNums(License license, int page);

        CreativeMetaData GetCreativeDetails(License license, string creativeId);

        List<CreativeOccurrenceMetaData> GetOccurrences(License license, string creativeId);

        CreativeMediaFiles GetMediaFiles(License license, string creativeId);

        ZipFile GetMediaFilesZipped(License license, string creativeId);
    }
}
