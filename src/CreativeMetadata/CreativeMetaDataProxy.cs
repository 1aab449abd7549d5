/*
 * Calls a set of configured HTTP endpoints that search creatives and fetch their details,
 * occurrences and media files. It turns the JSON replies into CreativeMetaData,
 * CreativeOccurrenceMetaData and CreativeMediaFiles objects, or into an in-memory zip archive.
 * Each public method builds its first request with CreativeProxyHelper, sends it through the
 * inherited PostData and blocks until the reply body is read. Three of the single-creative methods
 * first run a keyword search against the metadata endpoint and call the details endpoint only when
 * that search reports at least one hit. Non-OK replies are mostly turned into a plain Exception,
 * built from the last HTML comment in the body or from a JSON ApiException, and the two search
 * methods leave the server's hit count in a field that TotalCount exposes.
 */
using Bratevik.WebApi.Models;
using Bratevik.WebApi.Services;
using Bratevik.WebApi.Helpers;
using Bratevik.WebApi.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using System.Web.Configuration;
using Bratevik.WebApi.Proxies;
using HtmlAgilityPack;

namespace Bratevik.WebApi.CreativeMetadata
{
    /// <summary>
    /// One instance holds per-call state in _totalCount, so the value read from TotalCount belongs
    /// to whichever search ran last on that instance.
    /// </summary>
    public class CreativeMetaDataProxy : BaseServiceProxy
    {
        /// <summary>
        /// Endpoint addresses are read from the application settings once, when the class is first
        /// used, and are shared by all instances. A missing key leaves the field null. This
        /// endpoint serves both the paged search and the keyword search that the single-creative
        /// methods run first.
        /// </summary>
        private static string _api = WebConfigurationManager.AppSettings["CreativeMeatadataApi"];
        /// <summary>
        /// Details endpoint; its query string is built from the same parameter dictionary that is
        /// also handed to PostData as the body.
        /// </summary>
        private static string _creativeDetailsApi = WebConfigurationManager.AppSettings["CreativeDetailsApi"];
        /// <summary>
        /// Id-only search endpoint, called twice by GetCreativeIds.
        /// </summary>
        private static string _creativeIdApi = WebConfigurationManager.AppSettings["CreativeIdApi"];
        /// <summary>
        /// Endpoint that answers a keyword search with key/value pairs of folder name and relative
        /// media path.
        /// </summary>
        private static string _mediaFilesZippedApi = WebConfigurationManager.AppSettings["MediaFilesZippedApi"];
        /// <summary>
        /// Joined to each relative media path by plain string concatenation, so it must end where
        /// the path can follow directly.
        /// </summary>
        private static string _baseMediaWebUrl = WebConfigurationManager.AppSettings["BaseWebMediaUrl"];
        private readonly string _webApiKey;
        /// <summary>
        /// Copied once in the constructor and passed to every search builder. In
        /// GetCreativeMetadata it also decides whether BannerFormat is limited to internet records.
        /// </summary>
        private readonly ApplicationMode _applicationMode;
        /// <summary>
        /// Hit count from the last GetCreativeMetadata or GetCreativeIds call. It is zero on a new
        /// instance and keeps its previous value when a reply deserializes to null.
        /// </summary>
        private int _totalCount;
        /// <summary>
        /// One helper per instance builds every search body, the query strings and the media file
        /// lists.
        /// </summary>
        private CreativeProxyHelper _creativeProxyHelper;

        /// <summary>
        /// Read it after the call that sets it, since nothing resets it between calls.
        /// </summary>
        public int TotalCount
        {
            get { return _totalCount; }
        }

        /// <summary>
        /// API Endpoint for the Creative MetaData service.
        /// </summary>
        /// <param name="apiKey">API Key</param>
        /// <param name="membershipId">Membership Id (Encrypted)</param>
        /// <param name="encryptedSiteId">Encrypted site Id</param>
        public CreativeMetaDataProxy(string apiKey, string membershipId, string encryptedSiteId)
        {
            _webApiKey = apiKey;
            // The mode is copied here, so a later change to Settings.ApplicationMode does not
            // affect an existing instance.
            _applicationMode = Settings.ApplicationMode;
            // The X-UserWebApiKey header carries membershipId, not the apiKey argument; both
            // headers go into the collection inherited from BaseServiceProxy.
            _headers.Add("X-UserWebApiKey", membershipId);
            _headers.Add("X-UserCurrentSite", encryptedSiteId);
            _creativeProxyHelper = new CreativeProxyHelper();
        }

        /// <summary>
        /// Returns a list of creatives based on the filters
        /// </summary>
        /// <param name="whenFilterOptions">When filter (Media)</param>
        /// <param name="advertiser">Advertiser Brand Product</param>
        /// <param name="categoryHeirarchy">Category Heirarchy</param>
        /// <param name="medium">Media</param>
        /// <param name="page">Page Number</param>
        /// <param name="miscFilters">Misc filters</param>
        /// <param name="searchMode">Search Mode</param>
        /// <param name="allowDigitalPremium">Allow Digital Premium</param>
        /// <param name="siteId">Site Id</param>
        /// <returns>Creative Metadata List</returns>
        public List<CreativeMetaData> GetCreativeMetadata(List<WhenFilterOptions> whenFilterOptions, List<AdvertiserBrandProdParam> advertiser, List<CategoryHeirarchy> categoryHeirarchy, List<SourceEnum> medium, int page, List<MiscFilters> miscFilters, int searchMode, bool allowDigitalPremium, int siteId)
        {
            // Starts empty, so a reply that deserializes to null yields an empty list rather than
            // null.
            var returnList = new List<CreativeMetaData>();
            // Requests the given page, with 1000 in the same argument slot that GetCreativeIds
            // fills first with 0 and then with the full count.
            var result = PostData(_api, _creativeProxyHelper.BuildSearch(whenFilterOptions, advertiser, categoryHeirarchy, medium, page, 1000, _applicationMode, searchMode, allowDigitalPremium, siteId));
            var responseContent = result.Content;
            // Blocks the calling thread until the body is read. The body is read before the status
            // check because both branches need it.
            var responseString = responseContent.ReadAsStringAsync().Result;
            // Created per call and used only to build CreativeUrl for each mapped creative.
            ICryptographicService cgService = new CryptographicService();
            // Only 200 counts as success; any other status, including other 2xx codes, goes to the
            // error branch.
            if (result.StatusCode == HttpStatusCode.OK)
            {
                var portfolioResults = JsonConvert.DeserializeObject<PortfolioResults>(responseString);
                if (portfolioResults != null)
                {

                    // Stored as the server reports it, not as the number of creatives in this
                    // page.
                    _totalCount = portfolioResults.Count;
                    var data = portfolioResults.Creatives;
                    // The culture is read once and handed to every occurrence object built below.
                    var culInfo = Settings.CurrentCulture;
                    // Maps each creative in order; Creatives, every PortfolioOccurrences and
                    // miscFilters must be non-null because Select, Count and Exists are called on
                    // them. Agency, postcode and Nielsen fields stay empty unless miscFilters
                    // holds the matching flag, AdClass is kept only for outdoor records, and
                    // BannerFormat is limited to internet records only in PortfolioGermanyMedia
                    // mode. Channel comes from the first occurrence when one exists. CreativeUrl
                    // encrypts "RecordNumber;siteId", for example "AB12;7", and because the path
                    // starts with a slash it keeps only the scheme and host of PortfolioWebUrl.
                    returnList = data.Select(e => new CreativeMetaData
                    {
                        CreativeReference = e.RecordNumber,
                        Media = e.Medium,
                        Category1 = e.Category1,
                        Category2 = e.Category2,
                        Category3 = e.Category3,
                        Category4 = e.Category4,
                        Category5 = e.Category5,
                        Category6 = e.Category6,
                        Brand = e.Brand,
                        Product = e.Product,
                        Country = e.Country,
                        Title = e.Title.RemoveInvalidXmlChars(),
                        Description = e.Description.RemoveInvalidXmlChars(),
                        Advertiser = e.Company,
                        Duration = e.LengthCount,
                        AdType = e.AdType,
                        AdClass = e.SourceRef == SourceEnum.Outdoor ? e.Length : "",
                        AdvertisingSite = e.WebAddress,
                        PageEquivalent = e.PageEquiv,
                        TargetPage = e.TargetPage,
                        BannerFormat = _applicationMode == ApplicationMode.PortfolioGermanyMedia ? e.SourceRef == SourceEnum.Internet ? e.FileType : "" : e.FileType,
                        FirstRecordedDate = e.FirstRunDate,
                        LastRecordedDate = e.LastRunDate,
                        MediaAgency = miscFilters.Exists(filter => filter.Equals(MiscFilters.MediaAgency)) ? e.MediaAgency : "",
                        MediaAgencyGroup = miscFilters.Exists(filter => filter.Equals(MiscFilters.MediaAgency)) ? e.MediaAgencyGroup : "",
                        CreativeOccurrences = e.PortfolioOccurrences.Select(x => new CreativeOccurrenceMetaData(culInfo)
                        {
                            BannerSize = x.BannerSize,
                            BannerType = x.BannerType,
                            blockcode = x.blockcode,
                            Colourbw = x.Colourbw,
                            ComputedVolume = x.ComputedVolume,
                            Cost1 = x.Cost1,
                            Cost2 = x.Cost2,
                            Cost3 = x.Cost3,
                            DayPart = x.DayPart,
                            Impressions = x.Impressions,
                            LRPage = x.LRPage,
                            NextProgramme = x.NextProgramme,
                            numberblock = x.numberblock,
                            OccurenceDate = x.OccurenceDate,
                            OEG = x.OEG,
                            pageEquiv = x.pageEquiv,
                            PageNo = x.PageNo,
                            PercentageFound = x.PercentageFound,
                            positionblock = x.positionblock,
                            PreviousProgramme = x.PreviousProgramme,
                            PublicationChannel = x.PublicationChannel,
                            PublicationGroup = x.PublicationGroup,
                            PublicationHalf = x.PublicationHalf,
                            PublicationQuarter = x.PublicationQuarter,
                            PublicationType = x.PublicationType,
                            Publisher = x.Publisher,
                            Section = x.Section,
                            Space = x.Space,
                            TB = x.TB,
                            Totpages = x.Totpages,
                            WebCategory = x.WebCategory
                        }).ToList(),
                        Postcode = miscFilters.Exists(filter => filter.Equals(MiscFilters.Postcode)) ? e.Postcode : "",
                        NielsenCode = miscFilters.Exists(filter => filter.Equals(MiscFilters.NielsenArea)) ? e.NielsenCode : "",
                        Channel = e.PortfolioOccurrences.Count > 0 ? e.PortfolioOccurrences.FirstOrDefault().PublicationChannel : e.PublicationChannel,
                        StaticDynamic = e.StaticDynamic,
                        MediaFiles = _creativeProxyHelper.PopulateSmdMediaFiles(e.Thumbnail, e.AvaliableFileTypes),
                        Incentives = e.Incentives,
                        Version = e.AdVersion,
                        EndLine = e.Tagline,
                        LandingPage = e.LandingPage,
                        Translations = e.Translations,
                        CustomFields = e.CustomFields,
                        CreativeUrl = new Uri(new Uri($"{Settings.PortfolioWebUrl}"), $"/results/creativedetails?encryptedId={Uri.EscapeDataString(cgService.Encrypt($"{e.RecordNumber};{siteId.ToString(CultureInfo.InvariantCulture)}"))}").ToString()
                    }).ToList();
                }
            }
            else
            {
                // An error reply is treated as HTML first. HtmlAgilityPack parses loosely, so this
                // step only serves to look for comment nodes.
                var doc = new HtmlDocument();
                doc.LoadHtml(responseString);
                // Comment nodes anywhere in the document match, so even a JSON body is checked for
                // "<!--" before it is read as JSON.
                if (doc.DocumentNode.Descendants("#comment").Any())
                {
                    // The message is everything after the last "<!--", so the closing "-->" and
                    // any text after it stay in the message. For a body ending "<!-- Timeout -->"
                    // the message is " Timeout -->".
                    throw new Exception(responseString.Substring(responseString.LastIndexOf("<!--") + 4));
                }
                else
                {
                    // Without a comment, the body must be an ApiException in JSON. Text that is
                    // not JSON makes the deserializer throw its own parsing error instead of this
                    // exception.
                    var apiException = JsonConvert.DeserializeObject<ApiException>(responseString);
                    // The message and the stack trace are joined with no separator.
                    throw new Exception(apiException.ExceptionMessage + apiException.StackTrace);
                }
            }
            // Empty when the reply deserialized to null; otherwise it holds one entry per returned
            // creative.
            return returnList;
        }

        /// <summary>
        /// Returns Creative Ids based on the filters
        /// </summary>
        /// <param name="whenFilterOptions">When filter (Media)</param>
        /// <param name="advertiser">Advertiser Brand Product</param>
        /// <param name="categoryHeirarchy">Category Heirarchy</param>
        /// <param name="medium">Media</param>
        /// <param name="page">Page Number</param>
        /// <param name="searchMode">Search Mode</param>
        /// <param name="allowPremium">Allow Digital Premium</param>
        /// <param name="siteID">Site Id</param>
        /// <returns>Creative Id List</returns>
        public IEnumerable<string> GetCreativeIds(List<WhenFilterOptions> whenFilterOptions, List<AdvertiserBrandProdParam> advertiser, List<CategoryHeirarchy> categoryHeirarchy, List<SourceEnum> medium, int page, int searchMode, bool allowPremium, int siteID)
        {
            // Stays null unless the second reply deserializes to an object, so callers get null,
            // not an empty sequence, in that case.
            IEnumerable<string> idList = null;

            HttpResponseMessage result;
            string responseString;

            // The first request passes 0 in the size slot and serves only to learn the total hit
            // count.
            result = PostData(_creativeIdApi, _creativeProxyHelper.BuildSearch(whenFilterOptions, advertiser, categoryHeirarchy, medium, 1, 0, _applicationMode, searchMode, allowPremium, siteID));
            var responseContent = result.Content;
            responseString = responseContent.ReadAsStringAsync().Result;

            if (result.StatusCode == HttpStatusCode.OK)
            {
                // Only Count is used from this first reply; any ids it carries are discarded.
                var portfolioResults = JsonConvert.DeserializeObject<PortfolioIdResults>(responseString);
                if (portfolioResults != null)
                {
                    // If this reply is null, _totalCount keeps the value from this instance's
                    // previous search, and the second request then asks for that older count.
                    _totalCount = portfolioResults.Count;
                }

                // The second request asks for exactly as many ids as the first one reported. For
                // example, a count of 2500 leads to one request for 2500 ids.
                result = PostData(_creativeIdApi, _creativeProxyHelper.BuildSearch(whenFilterOptions, advertiser, categoryHeirarchy, medium, 1, _totalCount, _applicationMode, searchMode, allowPremium, siteID));
                // Unlike the first request, a non-success status here throws HttpRequestException
                // directly and skips the HTML and JSON error reading below.
                result.EnsureSuccessStatusCode();
                responseContent = result.Content;
                responseString = responseContent.ReadAsStringAsync().Result;
                // Deserialized into the same PortfolioIdResults type as the first reply.
                var allIdResults = JsonConvert.DeserializeObject<PortfolioIdResults>(responseString);
                if (allIdResults != null)
                {
                    // Overwrites the count with what the second reply reports, which is what
                    // TotalCount shows afterwards.
                    _totalCount = allIdResults.Count;
                    // CreativeRefs is returned as deserialized, without copying.
                    idList = allIdResults.CreativeRefs;
                }
            }
            else
            {
                // Same error reading as in GetCreativeMetadata, applied to the first reply.
                var doc = new HtmlDocument();
                doc.LoadHtml(responseString);
                if (doc.DocumentNode.Descendants("#comment").Any())
                {
                    throw new Exception(responseString.Substring(responseString.LastIndexOf("<!--") + 4));
                }
                else
                {
                    var apiException = JsonConvert.DeserializeObject<ApiException>(responseString);
                    throw new Exception(apiException.ExceptionMessage + apiException.StackTrace);
                }
            }
            return idList;
        }

        /// <summary>
        /// Returns a creative for given Creative Id and site Id.
        /// </summary>
        /// <param name="creativeId">Portfolio Site Reference</param>
        /// <param name="siteId">Site Id</param>
        /// <param name="miscFilters">Misc filter</param>
        /// <param name="searchMode">Search Mode</param>
        /// <param name="allowPremium">Allow Digital Premium</param>
        public CreativeMetaData GetCreativeById(string creativeId, int siteId, List<MiscFilters> miscFilters, int searchMode, bool allowPremium)
        {
            // Stays null when the keyword search finds nothing or when the details reply
            // deserializes to null.
            CreativeMetaData creative = null;
            ICryptographicService cgService = new CryptographicService();
            // This keyword search only checks that the id exists for this site, mode and premium
            // setting; its creatives are not used.
            var result = PostData(_api, _creativeProxyHelper.BuildKeywordSearch(_applicationMode, searchMode, creativeId, siteId, allowPremium));
            var responseString = result.Content.ReadAsStringAsync().Result;

            if (result.StatusCode == HttpStatusCode.OK)
            {
                var portfolioResults = JsonConvert.DeserializeObject<PortfolioResults>(responseString);
                // A Count of zero skips the details request and returns null without an error.
                if (portfolioResults != null && portfolioResults.Count > 0)
                {
                    // These values go into the query string and also, as the dictionary itself,
                    // into the body. The id is upper-cased, and includeOccurrences and
                    // allowDigitalPremium are fixed at true whatever allowPremium was.
                    var parameters = new Dictionary<string, object>
                    {
                        { "id", creativeId.ToUpper() },
                        { "siteId", siteId },
                        { "cvType", "" },
                        { "cvReach", "" },
                        { "includeOccurrences", true },
                        { "allowDigitalPremium", true },
                        { "tarpsType", TarpsType.Standard },
                        { "regions", "" },
                        { "tarpsDemographics", "" },
                    };

                    // DictionaryToParameters turns the dictionary into the query part that follows
                    // the "?".
                    var apiUrl = $"{_creativeDetailsApi}?{_creativeProxyHelper.DictionaryToParameters(parameters)}";
                    var creativeDetailsResult = PostData(apiUrl, parameters);
                    var responseCreative = creativeDetailsResult.Content.ReadAsStringAsync().Result;
                    if (creativeDetailsResult.StatusCode == HttpStatusCode.OK)
                    {
                        var data = JsonConvert.DeserializeObject<PortfolioCreative>(responseCreative);
                        if (data != null)
                        {
                            // PortfolioOccurrences must be non-null since Count is read.
                            // LastRecordedDate takes the latest occurrence date only when some
                            // occurrence is later than LastRunDate: with LastRunDate on day 10 and
                            // occurrences on days 5, 12 and 14 it becomes day 14, while
                            // occurrences on days 5 and 8 leave day 10. BannerFormat is kept only
                            // for internet records in every mode, Channel is the creative's own,
                            // and CreativeOccurrences and MediaFiles are left unset.
                            creative = new CreativeMetaData
                            {
                                CreativeReference = data.RecordNumber,
                                Media = data.Medium,
                                Category1 = data.Category1,
                                Category2 = data.Category2,
                                Category3 = data.Category3,
                                Category4 = data.Category4,
                                Category5 = data.Category5,
                                Category6 = data.Category6,
                                Brand = data.Brand,
                                Product = data.Product,
                                Country = data.Country,
                                Title = data.Title.RemoveInvalidXmlChars(),
                                Description = data.Description.RemoveInvalidXmlChars(),
                                Advertiser = data.Company,
                                Duration = data.LengthCount,
                                AdType = data.AdType,
                                AdClass = data.SourceRef == SourceEnum.Outdoor ? data.Length : "",
                                AdvertisingSite = data.WebAddress,
                                TargetPage = data.TargetPage,
                                BannerFormat = data.SourceRef == SourceEnum.Internet ? data.FileType : "",
                                FirstRecordedDate = data.FirstRunDate,
                                LastRecordedDate = data.PortfolioOccurrences.Count > 0 ? (data.PortfolioOccurrences.Any(x => x.OccurenceDate > data.LastRunDate) ? data.PortfolioOccurrences.Select(y => y.OccurenceDate).OrderByDescending(z => z.Ticks).FirstOrDefault() : data.LastRunDate) : data.LastRunDate,
                                MediaAgency = miscFilters.Exists(e => e.Equals(MiscFilters.MediaAgency)) ? data.MediaAgency : "",
                                MediaAgencyGroup = miscFilters.Exists(e => e.Equals(MiscFilters.MediaAgency)) ? data.MediaAgencyGroup : "",
                                Postcode = miscFilters.Exists(e => e.Equals(MiscFilters.Postcode)) ? data.Postcode : "",
                                PageEquivalent = data.PageEquiv,
                                NielsenCode = miscFilters.Exists(e => e.Equals(MiscFilters.NielsenArea)) ? data.NielsenCode : "",
                                Channel = data.PublicationChannel,
                                StaticDynamic = data.StaticDynamic,
                                Incentives = data.Incentives,
                                Version = data.AdVersion,
                                EndLine = data.Tagline,
                                LandingPage = data.LandingPage,
                                Translations = data.Translations,
                                CustomFields = data.CustomFields,
                                CreativeUrl = new Uri(new Uri($"{Settings.PortfolioWebUrl}"), $"/results/creativedetails?encryptedId={Uri.EscapeDataString(cgService.Encrypt($"{data.RecordNumber};{siteId.ToString(CultureInfo.InvariantCulture)}"))}").ToString()
                            };
                        }
                    }
                    else
                    {
                        // Same error reading, applied to the details reply's own body.
                        var doc = new HtmlDocument();
                        doc.LoadHtml(responseCreative);
                        if (doc.DocumentNode.Descendants("#comment").Any())
                        {
                            throw new Exception(responseCreative.Substring(responseCreative.LastIndexOf("<!--") + 4));
                        }
                        else
                        {
                            var apiException = JsonConvert.DeserializeObject<ApiException>(responseCreative);
                            throw new Exception(apiException.ExceptionMessage + apiException.StackTrace);
                        }
                    }
                }
            }
            else
            {
                // Error reading for a failed keyword search.
                var doc = new HtmlDocument();
                doc.LoadHtml(responseString);
                if (doc.DocumentNode.Descendants("#comment").Any())
                {
                    throw new Exception(responseString.Substring(responseString.LastIndexOf("<!--") + 4));
                }
                else
                {
                    var apiException = JsonConvert.DeserializeObject<ApiException>(responseString);
                    throw new Exception(apiException.ExceptionMessage + apiException.StackTrace);
                }
            }
            return creative;
        }

        /// <summary>
        /// Returns creative occurrences for a given creativeId and siteId.
        /// </summary>
        /// <param name="creativeId">Portfolio Site Reference</param>
        /// <param name="siteId">Site Id</param>
        /// <param name="startDate">Start date</param>
        /// <param name="endDate">End date</param>
        /// <param name="searchMode">Search Mode</param>
        /// <param name="allowPremium">Allow Digital Premium</param>
        public List<CreativeOccurrenceMetaData> GetOccurrences(string creativeId, int siteId, DateTime? startDate, DateTime? endDate, int searchMode, bool allowPremium)
        {
            // Starts empty, so a search with no hits or a null details reply returns an empty
            // list.
            var list = new List<CreativeOccurrenceMetaData>();
            // Same existence check as in GetCreativeById, run before the details request.
            var result = PostData(_api, _creativeProxyHelper.BuildKeywordSearch(_applicationMode, searchMode, creativeId, siteId, allowPremium));
            var responseString = result.Content.ReadAsStringAsync().Result;
            if (result.StatusCode == HttpStatusCode.OK)
            {
                var portfolioResults = JsonConvert.DeserializeObject<PortfolioResults>(responseString);
                if (portfolioResults != null && portfolioResults.Count > 0)
                {
                    // Unlike GetCreativeById, the values here are already strings. The body sent
                    // is the query-string text rather than the dictionary.
                    var parameters = new Dictionary<string, object>
                    {
                        { "id", creativeId.ToUpper() },
                        { "siteId", siteId.ToString() },
                        { "cvType", "" },
                        { "cvReach", "" },
                        { "includeOccurrences", "true" },
                        { "allowDigitalPremium", "true" },
                        { "tarpsType", TarpsType.Standard },
                        { "regions", "" },
                        { "tarpsDemographics", "" }
                    };
                    var apiUrl = $"{_creativeDetailsApi}?{_creativeProxyHelper.DictionaryToParameters(parameters)}";
                    var creativeDetailsResult = PostData(apiUrl, _creativeProxyHelper.DictionaryToParameters(parameters));
                    var responseCreative = creativeDetailsResult.Content.ReadAsStringAsync().Result;
                    if (creativeDetailsResult.StatusCode == HttpStatusCode.OK)
                    {
                        var data = JsonConvert.DeserializeObject<PortfolioCreative>(responseCreative);
                        if (data != null)
                        {
                            var culInfo = Settings.CurrentCulture;
                            // Maps every occurrence in server order; PortfolioOccurrences must be
                            // non-null.
                            list = data.PortfolioOccurrences.Select(x => new CreativeOccurrenceMetaData(culInfo)
                            {
                                BannerSize = x.BannerSize,
                                BannerType = x.BannerType,
                                blockcode = x.blockcode,
                                Colourbw = x.Colourbw,
                                ComputedVolume = x.ComputedVolume,
                                Cost1 = x.Cost1,
                                Cost2 = x.Cost2,
                                Cost3 = x.Cost3,
                                DayPart = x.DayPart,
                                Impressions = x.Impressions,
                                LRPage = x.LRPage,
                                NextProgramme = x.NextProgramme,
                                numberblock = x.numberblock,
                                OccurenceDate = x.OccurenceDate,
                                OEG = x.OEG,
                                pageEquiv = x.pageEquiv,
                                PageNo = x.PageNo,
                                PercentageFound = x.PercentageFound,
                                positionblock = x.positionblock,
                                PreviousProgramme = x.PreviousProgramme,
                                PublicationChannel = x.PublicationChannel,
                                PublicationGroup = x.PublicationGroup,
                                PublicationHalf = x.PublicationHalf,
                                PublicationQuarter = x.PublicationQuarter,
                                PublicationType = x.PublicationType,
                                Publisher = x.Publisher,
                                Section = x.Section,
                                Space = x.Space,
                                TB = x.TB,
                                Totpages = x.Totpages,
                                WebCategory = x.WebCategory
                            }).ToList();
                        }
                        // Filtering runs only when startDate is given; an endDate on its own is
                        // ignored. The window runs from midnight of startDate to 23:59:59 on
                        // endDate, or on today when endDate is null. A start of day 3 at 14:00
                        // with endDate on day 9 keeps occurrences from day 3 00:00 to day 9
                        // 23:59:59, so one at day 9 23:59:59.5 is dropped. If startDate falls
                        // after endDate, nothing remains.
                        list = startDate != null ? list.Where(p => p.OccurenceDate >= startDate.Value.Date && p.OccurenceDate <= (endDate ?? DateTime.Now).Date.AddHours(23).AddMinutes(59).AddSeconds(59)).ToList() : list;
                    }
                    else
                    {
                        // Same error reading, applied to the details reply.
                        var doc = new HtmlDocument();
                        doc.LoadHtml(responseCreative);
                        if (doc.DocumentNode.Descendants("#comment").Any())
                        {
                            throw new Exception(responseCreative.Substring(responseCreative.LastIndexOf("<!--") + 4));
                        }
                        else
                        {
                            var apiException = JsonConvert.DeserializeObject<ApiException>(responseCreative);
                            throw new Exception(apiException.ExceptionMessage + apiException.StackTrace);
                        }
                    }
                }
            }
            else
            {
                // Error reading for a failed keyword search.
                var doc = new HtmlDocument();
                doc.LoadHtml(responseString);
                if (doc.DocumentNode.Descendants("#comment").Any())
                {
                    throw new Exception(responseString.Substring(responseString.LastIndexOf("<!--") + 4));
                }
                else
                {
                    var apiException = JsonConvert.DeserializeObject<ApiException>(responseString);
                    throw new Exception(apiException.ExceptionMessage + apiException.StackTrace);
                }
            }
            // Returns a new list built from the filtered one.
            return list.ToList();
        }

        /// <summary>
        /// Returns the media file for a given creativeId and siteId.
        /// </summary>
        /// <param name="creativeId">Portfolio Site Reference</param>
        /// <param name="siteId">Site Id</param>
        /// <param name="searchMode">Search Mode</param>
        /// <param name="allowPremium">Allow Digital Premium</param>
        public CreativeMediaFiles GetMediaFiles(string creativeId, int siteId, int searchMode, bool allowPremium)
        {
            // Stays null when the search finds nothing or when the details reply deserializes to
            // null.
            CreativeMediaFiles mediaFiles = null;
            var result = PostData(_api, _creativeProxyHelper.BuildKeywordSearch(_applicationMode, searchMode, creativeId, siteId, allowPremium));
            var responseString = result.Content.ReadAsStringAsync().Result;
            if (result.StatusCode == HttpStatusCode.OK)
            {
                var portfolioResults = JsonConvert.DeserializeObject<PortfolioResults>(responseString);
                if (portfolioResults != null && portfolioResults.Count > 0)
                {
                    // includeOccurrences is false here, and only Thumbnail and AvaliableFileTypes
                    // are read from the reply. siteDetailValueFilterModelSettings carries the
                    // string "null", which is what JsonConvert.SerializeObject returns for null.
                    var parameters = new Dictionary<string, object>
                    {
                        { "id", creativeId.ToUpper() },
                        { "siteId", siteId },
                        { "cvType", "" },
                        { "cvReach", "" },
                        { "includeOccurrences", false },
                        { "allowDigitalPremium", true },
                        { "tarpsType", TarpsType.Standard },
                        { "regions", "" },
                        { "tarpsDemographics", "" },
                        { "siteDetailValueFilterModelSettings", JsonConvert.SerializeObject(null) }
                    };

                    var apiUrl = $"{_creativeDetailsApi}?{_creativeProxyHelper.DictionaryToParameters(parameters)}";
                    // As in GetCreativeById, the dictionary goes into both the query string and
                    // the body.
                    var creativeDetailsResult = PostData(apiUrl, parameters);
                    var responseCreative = creativeDetailsResult.Content.ReadAsStringAsync().Result;
                    if (creativeDetailsResult.StatusCode == HttpStatusCode.OK)
                    {
                        var data = JsonConvert.DeserializeObject<PortfolioCreative>(responseCreative);
                        if (data != null)
                        {
                            // Built by the same helper call that fills MediaFiles in
                            // GetCreativeMetadata.
                            mediaFiles = _creativeProxyHelper.PopulateSmdMediaFiles(data.Thumbnail, data.AvaliableFileTypes);
                        }
                    }
                    else
                    {
                        // Same error reading, applied to the details reply.
                        var doc = new HtmlDocument();
                        doc.LoadHtml(responseCreative);
                        if (doc.DocumentNode.Descendants("#comment").Any())
                        {
                            throw new Exception(responseCreative.Substring(responseCreative.LastIndexOf("<!--") + 4));
                        }
                        else
                        {
                            var apiException = JsonConvert.DeserializeObject<ApiException>(responseCreative);
                            throw new Exception(apiException.ExceptionMessage + apiException.StackTrace);
                        }
                    }
                }
            }
            else
            {
                // Error reading for a failed keyword search.
                var doc = new HtmlDocument();
                doc.LoadHtml(responseString);
                if (doc.DocumentNode.Descendants("#comment").Any())
                {
                    throw new Exception(responseString.Substring(responseString.LastIndexOf("<!--") + 4));
                }
                else
                {
                    var apiException = JsonConvert.DeserializeObject<ApiException>(responseString);
                    throw new Exception(apiException.ExceptionMessage + apiException.StackTrace);
                }
            }
            return mediaFiles;
        }

        /// <summary>
        /// Returns Media files for a given creative ID.
        /// </summary>
        /// <param name="creativeId">Portfolio Site Reference</param>
        /// <param name="siteId">Site Id</param>
        /// <param name="searchMode">Search Mode</param>
        /// <param name="allowPremium">Allow Digital Premium</param>
        public Ionic.Zip.ZipFile GetMediaFilesZipped(string creativeId, int siteId, int searchMode, bool allowPremium)
        {
            // Unlike the other single-creative methods, there is no existence check; the keyword
            // search goes straight to the zip endpoint.
            var content = _creativeProxyHelper.BuildKeywordSearch(_applicationMode, searchMode, creativeId, siteId, allowPremium);
            var result = PostData(_mediaFilesZippedApi, content);
            var responseString = result.Content.ReadAsStringAsync().Result;
            if (result.StatusCode == HttpStatusCode.OK)
            {
                // Each pair holds a folder and file-name prefix as Key, and a path relative to
                // _baseMediaWebUrl as Value.
                var mediaFileList = JsonConvert.DeserializeObject<List<KeyValuePair<string, string>>>(responseString);
                // A null or empty list returns null rather than an empty archive.
                if (mediaFileList != null && mediaFileList.Count > 0)
                {
                    // The archive lives only in memory and is returned unsaved; the caller must
                    // save and dispose it.
                    var zip = new Ionic.Zip.ZipFile();
                    {
                        // Every branch below assigns it before it is added, so no bytes carry over
                        // from a previous file.
                        byte[] btFile = null;
                        // One counter serves the whole list, not each key. Keys A, A, B with .jpg,
                        // .jpg and .png become A\A_1.jpg, A\A_2.jpg and B\B_3.png.
                        var counter = 1;
                        foreach (var file in mediaFileList)
                        {
                            // A HEAD request checks the file's status before any download.
                            var request = new HttpRequestMessage
                            {
                                Method = HttpMethod.Head,
                                RequestUri = new Uri(_baseMediaWebUrl + file.Value)
                            };

                            // A network failure surfaces as an AggregateException from Result.
                            // Statuses other than 403 fall through to a plain download.
                            HttpStatusCode status;
                            using (var client = new HttpClient())
                            using (var response = client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).Result)
                                status = response.StatusCode;

                            // On 403 the download switches to the same path with the extension's
                            // case flipped. No second HEAD check is made, and a failed download
                            // throws WebException.
                            if (status == HttpStatusCode.Forbidden)
                            {
                                var ext = Path.GetExtension(_baseMediaWebUrl + file.Value);
                                string varExt;
                                // Only the character after the dot decides: ".JPG" becomes ".jpg",
                                // ".jpg" and ".jPG" become ".JPG", and ".Jpg" becomes ".jpg". A
                                // path with no extension gives an empty string, and indexing it
                                // throws IndexOutOfRangeException.
                                if (Char.IsUpper((ext)[1]))
                                    varExt = ext.ToLower();
                                else
                                    varExt = ext.ToUpper();

                                // ChangeExtension replaces only the final extension of the full
                                // address.
                                var altFileUrl = Path.ChangeExtension(_baseMediaWebUrl + file.Value, varExt);
                                using (var altClient = new WebClient())
                                    btFile = altClient.DownloadData(altFileUrl);
                            }
                            else
                            {
                                // Any status other than 403, including 404, still downloads.
                                // WebClient throws WebException for an error reply, which ends the
                                // whole method without returning an archive.
                                using (var metaClient = new WebClient())
                                    btFile = metaClient.DownloadData(_baseMediaWebUrl + file.Value);
                            }

                            // The entry name uses the listed extension even when the flipped-case
                            // file was downloaded. Each entry wraps its downloaded bytes in its
                            // own MemoryStream.
                            zip.AddEntry($"{file.Key}\\{file.Key}_{counter}{Path.GetExtension(_baseMediaWebUrl + file.Value)}", new MemoryStream(btFile));
                            counter++;
                        }
                        // Reached only after every listed file has been added, so a failure above
                        // leaves the caller no partial archive.
                        return zip;
                    }
                }
                return null;
            }
            else
            {
                // A failed zip-endpoint request uses the same HTML-comment or JSON error reading
                // as the other methods.
                var doc = new HtmlDocument();
                doc.LoadHtml(responseString);
                if (doc.DocumentNode.Descendants("#comment").Any())
                {
                    throw new Exception(responseString.Substring(responseString.LastIndexOf("<!--") + 4));
                }
                else
                {
                    var apiException = JsonConvert.DeserializeObject<ApiException>(responseString);
                    throw new Exception(apiException.ExceptionMessage + apiException.StackTrace);
                }
            }
        }
    }
}
