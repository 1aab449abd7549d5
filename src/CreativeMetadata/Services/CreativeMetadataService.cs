/*
 * Builds queries for creative metadata, occurrences, record numbers, details and media files, and
 * forwards them to a CreativeMetaDataProxy built for each call from the license's API key,
 * membership id and encrypted site id. Callers set the date-range, advertiser, sector and medium
 * properties before calling. The listing methods clamp those dates in place, so the properties
 * hold the adjusted values afterwards. In PortfolioGermanyMedia mode, the portfolio repository
 * supplies the search-criteria XML and the client site details that decide the digital-premium
 * flag and the extra filters. Every query method copies the proxy's TotalCount into TotalCount
 * after the call.
 */
using Bratevik.WebApi.DAL.Interfaces;
using Bratevik.WebApi.DAL.Models;
using Bratevik.WebApi.Enums;
using Bratevik.WebApi.Models;
using Bratevik.WebApi.Proxies;
using Bratevik.WebApi.Services;
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Xml.Linq;

namespace Bratevik.WebApi.CreativeMetadata.Services
{
    public class CreativeMetadataService : ICreativeMetadataService

    {
        /// <summary>
        /// Upper bound, in whole days, on the width of both the creative and the occurrence date
        /// ranges; it is read once per AppDomain by the static constructor and shared by all
        /// instances.
        /// </summary>
        private static int _maxLastCreativeDays;

        private IPortfolioManagementRepository _managementRepository;


        #region Properties

        /// <summary>
        /// Start of the creative-date filter; left at default(DateTime), which equals
        /// DateTime.MinValue, it turns that filter off in the listing methods.
        /// </summary>
        public DateTime CreativeStartDate { get; set; }

        public DateTime CreativeEndDate { get; set; }

        /// <summary>
        /// Start of the occurrence-date filter; null turns that filter off in the listing methods,
        /// and GetOccurrences passes it straight to the proxy.
        /// </summary>
        public DateTime? OccurrenceStartDate { get; set; }

        public DateTime? OccurrenceEndDate { get; set; }

        public int MaxLastCreativeDays
        {
            get
            {
                return _maxLastCreativeDays;
            }
        }

        /// <summary>
        /// Result count reported by the proxy for the most recent call on this instance.
        /// </summary>
        public int TotalCount { get; set; }

        public List<AdvertiserBrandProdParam> Advertiser { get; set; }

        public List<CategoryHeirarchy> Sector { get; set; }

        public List<SourceEnum> Medium { get; set; }
        #endregion



        public CreativeMetadataService(IPortfolioManagementRepository managementRepository)
        {
            _managementRepository = managementRepository;
        }



        /// <summary>
        /// Convert.ToInt32 turns a missing setting (null) into 0, which cuts any range of one whole
        /// day or more back to its start; a non-numeric value throws when the type is first used.
        /// </summary>
        static CreativeMetadataService()
        {
            _maxLastCreativeDays = Convert.ToInt32(System.Web.Configuration.WebConfigurationManager.AppSettings["MaxLastCreativeDays"]);
        }

        public List<CreativeMetaData> GetCreativeMetadata(License license, int page)
        {
            ICryptographicService cs = new CryptographicService();
            string SiteId = license.SiteId.ToString();
            // The site id goes to the proxy constructor encrypted, while the plain integer is
            // passed separately to the query itself.
            SiteId = cs.Encrypt(SiteId);
            string MembershipId = license.MembershipId;
            CreativeMetaDataProxy cmd = new CreativeMetaDataProxy(license.WebApiKey.ToString(), MembershipId, SiteId);
            var currentDate = DateTime.Now;

            // Clamp the creative range: a future start becomes now; an unset (MinValue) or earlier
            // end becomes the start; a range wider than the limit is cut. Example with a limit of
            // 30: start at day 0 and end at day 45 give floor(45) = 45 > 30, so the end becomes
            // the start plus 30 days.
            CreativeStartDate = CreativeStartDate > currentDate ? currentDate : CreativeStartDate;
            CreativeEndDate = CreativeEndDate <= DateTime.MinValue ? CreativeStartDate : CreativeStartDate > CreativeEndDate ? CreativeStartDate : CreativeEndDate;
            var days = Math.Floor((CreativeEndDate - CreativeStartDate).TotalDays);
            CreativeEndDate = (days > _maxLastCreativeDays) ? CreativeStartDate.AddDays(_maxLastCreativeDays) : CreativeEndDate;

            var whenfilteroptions = new List<WhenFilterOptions>();
            // The creative filter is sent only when a start was set; otherwise the start and end
            // both stay at MinValue and no creative-date filter is added.
            if (CreativeStartDate > DateTime.MinValue)
                whenfilteroptions.Add(new WhenFilterOptions()
                {
                    StartDate = CreativeStartDate,
                    EndDate = CreativeEndDate,
                    FilterType = WhenFilterType.CreativeDate
                });
            // The nullable occurrence range gets the same clamping through lifted comparisons;
            // TimeSpan.Days truncates, so 30.9 days counts as 30. When the start is null, every
            // comparison with it is false, so the start stays null and no day limit is applied.
            OccurrenceStartDate = OccurrenceStartDate > currentDate ? currentDate : OccurrenceStartDate;
            OccurrenceEndDate = OccurrenceEndDate.GetValueOrDefault() <= DateTime.MinValue ? OccurrenceStartDate : OccurrenceStartDate > OccurrenceEndDate ? OccurrenceStartDate : OccurrenceEndDate;
            OccurrenceEndDate = ((OccurrenceEndDate - OccurrenceStartDate)?.Days > _maxLastCreativeDays) ? OccurrenceStartDate?.AddDays(_maxLastCreativeDays) : OccurrenceEndDate;
            // EndDate.Value cannot be null here, because an unset end was replaced by the non-null
            // start above.
            if (OccurrenceStartDate != null)
                whenfilteroptions.Add(new WhenFilterOptions()
                {
                    StartDate = OccurrenceStartDate.Value,
                    EndDate = OccurrenceEndDate.Value,
                    FilterType = WhenFilterType.EventDate
                });

            List<MiscFilters> selectedMiscFilters = new List<MiscFilters>();
            // This method always asks for digital-premium content; in PortfolioGermanyMedia mode
            // the repository supplies only the extra site filters.
            bool allowDigitalPremium = true;
            if (Settings.ApplicationMode == ApplicationMode.PortfolioGermanyMedia)
            {
                var searchCriteria = _managementRepository.GetDefaultSearch(license.SiteId);
                var siteDetailsList = _managementRepository.GetClientSitedetails(license.SiteId);
                // Only the first site-detail row is used; with no rows, no misc filters are sent.
                if (siteDetailsList.FirstOrDefault() != null)
                {
                    SetDefaultFilterSettings(ref selectedMiscFilters, siteDetailsList.FirstOrDefault());
                }

            }
            var metadata = cmd.GetCreativeMetadata(whenfilteroptions, Advertiser, Sector, Medium, page, selectedMiscFilters, license.SearchMode, allowDigitalPremium,license.SiteId);
            TotalCount = cmd.TotalCount;
            return metadata;
        }

        public List<CreativeOccurrenceMetaData> GetOccurrences(License license, string creativeId)
        {
            ICryptographicService cs = new CryptographicService();
            int SiteId = license.SiteId;
            string MembershipId = license.MembershipId;
            CreativeMetaDataProxy cmd = new CreativeMetaDataProxy(license.WebApiKey.ToString(), MembershipId, cs.Encrypt(SiteId.ToString()));

            // An open-ended occurrence range runs up to now; unlike the listing methods, no
            // future-date or day-limit clamping is applied here.
            if (OccurrenceStartDate != null && OccurrenceEndDate == null) OccurrenceEndDate = DateTime.Now;

            bool allowDigitalPremium = false;
            if (Settings.ApplicationMode == ApplicationMode.PortfolioGermanyMedia)
            {
                var searchCriteria = _managementRepository.GetDefaultSearch(license.SiteId);
                // Precondition in PortfolioGermanyMedia mode: the criteria XML must have a
                // PortfolioSelectedFiltersModel root containing an AllowDigitalPremium element
                // whose text Convert.ToBoolean accepts, such as true or false.
                XDocument doc = XDocument.Parse(searchCriteria.Criteria);
                allowDigitalPremium = Convert.ToBoolean(doc.Element("PortfolioSelectedFiltersModel").Descendants("AllowDigitalPremium").FirstOrDefault().Value);

            }

            var rtn = cmd.GetOccurrences(creativeId, SiteId, OccurrenceStartDate, OccurrenceEndDate, license.SearchMode, allowDigitalPremium);
            TotalCount = cmd.TotalCount;
            return rtn;
        }

        public IEnumerable<string> GetCreativeRecordNums(License license, int page)
        {
            ICryptographicService cs = new CryptographicService();
            string SiteId = license.SiteId.ToString();
            SiteId = cs.Encrypt(SiteId);
            string MembershipId = license.MembershipId;
            CreativeMetaDataProxy cmd = new CreativeMetaDataProxy(license.WebApiKey.ToString(), MembershipId, SiteId);
            var currentDate = DateTime.Now;

            // Same creative and occurrence clamping as GetCreativeMetadata, so both listing
            // methods send identical date filters for the same property values.
            CreativeStartDate = CreativeStartDate > currentDate ? currentDate : CreativeStartDate;
            CreativeEndDate = CreativeEndDate <= DateTime.MinValue ? CreativeStartDate : CreativeStartDate > CreativeEndDate ? CreativeStartDate : CreativeEndDate;
            var days = Math.Floor((CreativeEndDate - CreativeStartDate).TotalDays);
            CreativeEndDate = (days > _maxLastCreativeDays) ? CreativeStartDate.AddDays(_maxLastCreativeDays) : CreativeEndDate;

            var whenfilteroptions = new List<WhenFilterOptions>();
            if (CreativeStartDate > DateTime.MinValue)
                whenfilteroptions.Add(new WhenFilterOptions()
                {
                    StartDate = CreativeStartDate,
                    EndDate = CreativeEndDate,
                    FilterType = WhenFilterType.CreativeDate
                });
            OccurrenceStartDate = OccurrenceStartDate > currentDate ? currentDate : OccurrenceStartDate;
            OccurrenceEndDate = OccurrenceEndDate.GetValueOrDefault() <= DateTime.MinValue ? OccurrenceStartDate : OccurrenceStartDate > OccurrenceEndDate ? OccurrenceStartDate : OccurrenceEndDate;
            OccurrenceEndDate = ((OccurrenceEndDate - OccurrenceStartDate)?.Days > _maxLastCreativeDays) ? OccurrenceStartDate?.AddDays(_maxLastCreativeDays) : OccurrenceEndDate;
            if (OccurrenceStartDate != null)
                whenfilteroptions.Add(new WhenFilterOptions()
                {
                    StartDate = OccurrenceStartDate.Value,
                    EndDate = OccurrenceEndDate.Value,
                    FilterType = WhenFilterType.EventDate
                });
            // Unlike GetCreativeMetadata, the digital-premium flag comes from the stored search
            // criteria and no misc filters are sent.
            bool allowDigitalPremium = false;
            if (Settings.ApplicationMode == ApplicationMode.PortfolioGermanyMedia)
            {
                var searchCriteria = _managementRepository.GetDefaultSearch(license.SiteId);
                XDocument doc = XDocument.Parse(searchCriteria.Criteria);
                allowDigitalPremium = Convert.ToBoolean(doc.Element("PortfolioSelectedFiltersModel").Descendants("AllowDigitalPremium").FirstOrDefault().Value);

            }


            // Returns only the creative ids for the page rather than full metadata.
            var rtn = cmd.GetCreativeIds(whenfilteroptions, Advertiser, Sector, Medium, page, license.SearchMode, allowDigitalPremium,license.SiteId);
            TotalCount = cmd.TotalCount;
            return rtn;
        }

        public CreativeMetaData GetCreativeDetails(License license, string creativeId)
        {
            ICryptographicService cs = new CryptographicService();
            int SiteId = license.SiteId;
            string MembershipId = license.MembershipId;
            CreativeMetaDataProxy cmd = new CreativeMetaDataProxy(license.WebApiKey.ToString(), MembershipId, cs.Encrypt(SiteId.ToString()));

            // Details use both the stored digital-premium flag and the first site's misc filters.
            List<MiscFilters> selectedMiscFilters = new List<MiscFilters>();
            bool allowDigitalPremium = false;
            if (Settings.ApplicationMode == ApplicationMode.PortfolioGermanyMedia)
            {
                var searchCriteria = _managementRepository.GetDefaultSearch(license.SiteId);
                XDocument doc = XDocument.Parse(searchCriteria.Criteria);
                allowDigitalPremium = Convert.ToBoolean(doc.Element("PortfolioSelectedFiltersModel").Descendants("AllowDigitalPremium").FirstOrDefault().Value);
                var siteDetailsList = _managementRepository.GetClientSitedetails(license.SiteId);
                if (siteDetailsList.FirstOrDefault() != null)
                {
                    SetDefaultFilterSettings(ref selectedMiscFilters, siteDetailsList.FirstOrDefault());
                }
            }
            var rtn = cmd.GetCreativeById(creativeId, SiteId, selectedMiscFilters, license.SearchMode, allowDigitalPremium);
            TotalCount = cmd.TotalCount;
            return rtn;
        }

        /// <summary>
        /// Replaces the caller's list with a new one that holds MediaAgency, NielsenArea and
        /// Postcode, in that order, for each flag that is true; null flags count as false.
        /// </summary>
        private static void SetDefaultFilterSettings(ref List<MiscFilters> selectedMiscFilters, SiteDetail siteDetails)
        {
            selectedMiscFilters = new List<MiscFilters>();
            if (siteDetails.HasMediaAgency.GetValueOrDefault())
            {
                selectedMiscFilters.Add(MiscFilters.MediaAgency);
            }
            if (siteDetails.HasNielsenArea.GetValueOrDefault())
            {
                selectedMiscFilters.Add(MiscFilters.NielsenArea);
            }
            if (siteDetails.HasPostcode.GetValueOrDefault())
            {
                selectedMiscFilters.Add(MiscFilters.Postcode);
            }
        }

        #region DigitalAssets

        public CreativeMediaFiles GetMediaFiles(License license, string creativeId)
        {
            ICryptographicService cs = new CryptographicService();
            int SiteId = license.SiteId;
            string MembershipId = license.MembershipId;
            CreativeMetaDataProxy cmd = new CreativeMetaDataProxy(license.WebApiKey.ToString(), MembershipId, cs.Encrypt(SiteId.ToString()));
            // Media-file requests always allow digital premium and do not depend on the
            // application mode.
            bool allowDigitalPremium = true;
            var rtn = cmd.GetMediaFiles(creativeId, SiteId, license.SearchMode, allowDigitalPremium);
            TotalCount = cmd.TotalCount;
            return rtn;
        }

        /// <summary>
        /// Same request as GetMediaFiles, but the proxy returns the files packaged as a DotNetZip
        /// ZipFile.
        /// </summary>
        public ZipFile GetMediaFilesZipped(License license, string creativeId)
        {
            ICryptographicService cs = new CryptographicService();
            int SiteId = license.SiteId;
            string MembershipId = license.MembershipId;
            CreativeMetaDataProxy cmd = new CreativeMetaDataProxy(license.WebApiKey.ToString(), MembershipId, cs.Encrypt(SiteId.ToString()));
            bool allowDigitalPremium = true;
            var rtn = cmd.GetMediaFilesZipped(creativeId, SiteId, license.SearchMode, allowDigitalPremium);
            TotalCount = cmd.TotalCount;
            return rtn;
        }
        #endregion

    }

}
