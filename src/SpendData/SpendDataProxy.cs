/*
 * Fetches media spend figures for a date range from the service named by the SpendDataApi setting
 * and groups them into per-advertiser records. Both public methods build the same Search through
 * BuildSearch, post it with the inherited PostData and read the body synchronously. On HTTP 200
 * they group the rows under the Data key by their caption values, attaching one channel spend
 * entry per row. The second method groups on more captions and returns richer records. Non-200
 * replies become exceptions, taken from an HTML comment or from a JSON ApiException body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Bratevik.WebApi.Models;
using Bratevik.WebApi.Proxies;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Bratevik.WebApi.Enums;
using HtmlAgilityPack;
using System.Web.Configuration;

namespace Bratevik.WebApi.SpendData
{
    public class SpendDataProxy : BaseServiceProxy
    {
        #region Private Members

        /// <summary>
        /// The API
        /// </summary>
        private static string _api;
        /// <summary>
        /// The web API key
        /// </summary>
        private readonly string _webApiKey;
        /// <summary>
        /// The application mode
        /// </summary>
        private readonly ApplicationMode _applicationMode;
        #endregion

        #region "Constructor & Other initialisation"
        /// <summary>
        /// Initializes the <see cref="SpendDataProxy"/> class.
        /// </summary>
        static SpendDataProxy()
        {

            // Read once per application domain; it is null if the SpendDataApi setting is missing.
            _api = WebConfigurationManager.AppSettings["SpendDataApi"];

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpendDataProxy"/> class.
        /// </summary>
        /// <param name="apiKey">The API key.</param>
        public SpendDataProxy(string apiKey, string membershipId, string encryptedSiteId)
        {
            _webApiKey = apiKey;
            // The application mode is captured when the proxy is built and sent with every search
            // this instance makes.
            _applicationMode = Settings.ApplicationMode;
            _headers.Add("X-UserWebApiKey", membershipId);
            _headers.Add("X-UserCurrentSite", encryptedSiteId);
        }
        #endregion
        #region Spend
        /// <summary>
        /// Gets the spend data.
        /// </summary>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="SearchID">The search identifier.</param>
        public virtual List<SpendMetaData> GetSpendData(DateTime startDate, DateTime endDate, int SearchID)
        {


            // These methods are virtual, so a subclass can override them and be handed out through
            // SpendDataProxyFactory.SetSpendProxy. The result stays null, not an empty list, when
            // the reply holds no rows.
            List<SpendMetaData> result = null;
            var response = PostData<Search>(_api, BuildSearch(startDate, endDate, SearchID, _applicationMode));

            var content = response.Content;
            // Blocks on .Result to read the whole body before disposing the response; StatusCode
            // is still read afterwards.
            string responseString = content.ReadAsStringAsync().Result;
            response.Dispose();

            // Process the "Results" variable
            if (response.StatusCode == HttpStatusCode.OK)
            {

                JObject jObject = JObject.Parse(responseString);
                if (jObject != null)
                {
                    // Each child of the Data array is one row. A missing Data key makes the
                    // indexer return null, and the Children call then fails.
                    var resultJson = jObject["<Data>k__BackingField"].Children().ToList();



                    // Within each group, NetSpend is read from the property named by the
                    // SpendMeasure setting. Math.Round rounds it to two places using the default
                    // to-even rule, so 2.345 becomes 2.34 and 2.355 becomes 2.36.
                    try
                    {
                        // Value<string> looks up each dotted caption name as one literal property
                        // key, not as a path. Rows that agree on company, medium and date share a
                        // group, with nulls comparing equal. For example, two rows for Acme on TV
                        // on the same date, on channels A and B, give one SpendMetaData with two
                        // channel entries. Rows that repeat a channel are listed twice, not
                        // summed.
                        if (resultJson.Count > 0)
                            result = resultJson.GroupBy(u => new
                            {
                                Company = u.Value<string>("Products.Company Name.Company Name.MEMBER_CAPTION"),
                                Medium = u.Value<string>("Medias.Media.Media.MEMBER_CAPTION"),
                                SpendDate = u.Value<string>("Event Dates.Date.Date.MEMBER_CAPTION")
                            }).Select(grp =>
                                        new SpendMetaData
                                        {
                                            Advertiser = grp.Key.Company,
                                            Media = grp.Key.Medium,
                                            Date = grp.Key.SpendDate,
                                            ChannelSpendList = grp.Select(e =>

                                            new ChannelSpendMetaData
                                            {
                                                MediaChannel = e.Value<string>("Media Channels.Media Channel.Media Channel.MEMBER_CAPTION"),
                                                NetSpend = Math.Round(e.Value<decimal>(WebConfigurationManager.AppSettings["SpendMeasure"]), 2),
                                            })
                                            .ToList(),

                                        }).ToList();
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
            else
            {
                // A comment node yields the text after the last "<!--"; otherwise the JSON
                // ApiException's message and stack trace are joined into the thrown message.
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(responseString);
                if (doc.DocumentNode.Descendants("#comment").Any())
                {
                    throw new Exception(responseString.Substring(responseString.LastIndexOf("<!--") + 4));
                }
                var apiException = JsonConvert.DeserializeObject<ApiException>(responseString);
                throw new Exception(apiException.ExceptionMessage + apiException.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Gets the spend data with add information.
        /// </summary>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="SearchID">The search identifier.</param>
        public virtual List<SpendDetailedMetaData> GetSpendDataWithAddInfo(DateTime startDate, DateTime endDate, int SearchID)
        {


            List<SpendDetailedMetaData> result = null;
            var response = PostData<Search>(_api, BuildSearch(startDate, endDate, SearchID, _applicationMode));

            var content = response.Content;
            string responseString = content.ReadAsStringAsync().Result;
            response.Dispose();

            // Process the "Results" variable
            if (response.StatusCode == HttpStatusCode.OK)
            {

                JObject jObject = JObject.Parse(responseString);
                if (jObject != null)
                {
                    var resultJson = jObject["<Data>k__BackingField"].Children().ToList();


                    // Groups on eight captions instead of three. Rows with the same advertiser,
                    // medium and date but a different sector, market, submarket, brand or product
                    // therefore become separate records. Channel entries and NetSpend rounding
                    // work as in GetSpendData.
                    if (resultJson.Count > 0)
                        result = resultJson.GroupBy(u => new
                        {
                            Company = u.Value<string>("Products.Company Name.Company Name.MEMBER_CAPTION"),
                            Media = u.Value<string>("Medias.Media.Media.MEMBER_CAPTION"),
                            Sector = u.Value<string>("Category Hierarchies.Category1 Name.Category1 Name.MEMBER_CAPTION"),
                            Market = u.Value<string>("Category Hierarchies.Category2 Name.Category2 Name.MEMBER_CAPTION"),
                            Submarket = u.Value<string>("Category Hierarchies.Category3 Name.Category3 Name.MEMBER_CAPTION"),
                            Brand = u.Value<string>("Products.Brand Name.Brand Name.MEMBER_CAPTION"),
                            Product = u.Value<string>("Products.Product Name.Product Name.MEMBER_CAPTION"),
                            Date = u.Value<string>("Event Dates.Date.Date.MEMBER_CAPTION")
                        }).Select(grp =>
                                    new SpendDetailedMetaData
                                    {
                                        Advertiser = grp.Key.Company,
                                        Media = grp.Key.Media,
                                        Sector = grp.Key.Sector,
                                        Market = grp.Key.Market,
                                        Submarket = grp.Key.Submarket,
                                        Brand = grp.Key.Brand,
                                        Product = grp.Key.Product,
                                        Date = grp.Key.Date,
                                        ChannelSpendList = grp.Select(e =>

                                        new ChannelSpendMetaData
                                        {
                                            MediaChannel = e.Value<string>("Media Channels.Media Channel.Media Channel.MEMBER_CAPTION"),
                                            NetSpend = Math.Round(e.Value<decimal>(WebConfigurationManager.AppSettings["SpendMeasure"]), 2),
                                        })
                                        .ToList(),

                                    }).ToList();

                }
            }
            else
            {
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(responseString);
                if (doc.DocumentNode.Descendants("#comment").Any())
                {
                    throw new Exception(responseString.Substring(responseString.LastIndexOf("<!--") + 4));
                }
                var apiException = JsonConvert.DeserializeObject<ApiException>(responseString);
                throw new Exception(apiException.ExceptionMessage + apiException.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Builds the search.
        /// </summary>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="SearchID">The search identifier.</param>
        /// <param name="appMode">The application mode.</param>
        private Search BuildSearch(DateTime startDate, DateTime endDate, int SearchID, ApplicationMode appMode)
        {
            // Defines a single event-date filter from startDate to endDate at day granularity,
            // passing both dates through as given.
            var whenFilterOptions = new WhenFilterOptions
            {
                DateRange = WhenDateRange.Days,
                StartDate = startDate,
                EndDate = endDate,
                FilterType = WhenFilterType.EventDate,
            };

            // Skip, Take, SkipGroups and TopGroups are all zero, and IsTotalCountOnly is false.
            // The application mode is sent twice, as an int on the search and as the enum on its
            // filters. SearchMode is 0 on the search but 4 on the filters.
            var search = new Search
            {
                SearchID = SearchID,
                TotalCount = 0,
                ActiveCompanies = false,
                IncludeExtraInfo = false,
                IncludeOccurances = true,
                AdvertiserFilterLevel = 0,
                RemoveDuplicates = false,
                IsFirstRun = false,
                IsTotalCountOnly = false,
                IsAlert = false,
                IsScheduleData = true,
                ApplicationMode = (int)appMode,
                SearchMode = 0,
                Filters = new SearchFilters
                {
                    AllowDigitalPremium = true,
                    SearchMode = 4,
                    ApplicationMode = appMode,
                    RegionHierarchies = new List<string>(),
                    SiteDetailValueFilterModelSettings = new SiteDetailValueFilterModelSettings(),
                    WhenFilterOptions = new List<WhenFilterOptions> 
                    {
                    whenFilterOptions
                } },
                Skip = 0,
                Take = 0,
                SkipGroups = 0,
                TopGroups = 0,
            };

            return search;
        }
        #endregion
    }
}
