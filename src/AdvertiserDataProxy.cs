/*
 * Queries an advertiser search service over HTTP and shapes its reply. Each public method builds a
 * Search through AdvertiserProxyHelper and posts it with the inherited PostData to the URL read
 * from the AdvertiserSearchApi setting. It then reads the body synchronously and, on HTTP 200,
 * parses the JSON for a count and a list of semicolon-separated result strings. GetAdvertiser and
 * GetBrand fold those strings into nested advertiser, brand and product lists, while
 * GetProductList returns them unsplit. Every method overwrites TotalCount with the count from the
 * last successful reply, and any other status becomes a thrown Exception built from the error
 * body.
 */
using Bratevik.WebApi.Helpers;
using Bratevik.WebApi.Proxies;
using HtmlAgilityPack;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Bratevik.WebApi.Models;
using Bratevik.WebApi.Enums;
using Bratevik.WebApi.Lib;
using System.Web.Configuration;

namespace Bratevik.WebApi
{
    public class AdvertiserDataProxy : BaseServiceProxy
    {
        #region Private Variables

        /// <summary>
        /// Set once per application domain by the static constructor, and shared by all instances;
        /// it stays null if the AdvertiserSearchApi setting is absent.
        /// </summary>
        private static string _advertiserSearchApi;
        private readonly string _webApiKey;
        /// <summary>
        /// Holds the Count from the most recent successful reply of this instance. A failed call
        /// throws before this is written, so after an error TotalCount still shows the previous
        /// call's value.
        /// </summary>
        private int _totalCount;
        private AdvertiserProxyHelper _advertiserProxyHelper;

        #endregion Private Variables

        /// <summary>
        /// Gets the total count.
        /// </summary>
        /// <value>
        /// The total count.
        /// </value>
        public int TotalCount { get { return _totalCount; } }

        /// <summary>
        /// Initializes the <see cref="AdvertiserDataProxy"/> class.
        /// </summary>
        static AdvertiserDataProxy()
        {
            _advertiserSearchApi = WebConfigurationManager.AppSettings["AdvertiserSearchApi"];
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdvertiserDataProxy" /> class.
        /// </summary>
        /// <param name="apiKey">The API key.</param>
        /// <param name="membershipId">The membership identifier.</param>
        /// <param name="encryptedSiteId">The encrypted site identifier.</param>
        public AdvertiserDataProxy(string apiKey, string membershipId, string encryptedSiteId)
        {
            _webApiKey = apiKey;
            // The membership ID and encrypted site ID go into the inherited _headers collection
            // under these two header names.
            _headers.Add("X-UserWebApiKey", membershipId);
            _headers.Add("X-UserCurrentSite", encryptedSiteId);
            _advertiserProxyHelper = new AdvertiserProxyHelper();
        }

        /// <summary>
        /// Gets the advertiser.
        /// </summary>
        /// <param name="searchField">The search field.</param>
        /// <param name="searchTerm">The search term.</param>
        /// <param name="groupBy">The group by.</param>
        /// <returns>List of Advertiser</returns>
        public IEnumerable<AdvertiserBrandProduct> GetAdvertiser(KeywordTypes searchField, string searchTerm, string groupBy)
        {
            IEnumerable<string> result = null;
            IEnumerable<AdvertiserBrandProduct> advertisers = null;

            var response = PostData<Search>(_advertiserSearchApi, _advertiserProxyHelper.BuildSearch(searchField, searchTerm, groupBy));
            var content = response.Content;
            // The whole body is read, blocking on .Result, before the response is disposed. The
            // status code checked below is a plain property that is still read from the disposed
            // response.
            string responseString = content.ReadAsStringAsync().Result;
            response.Dispose();

            if (response.StatusCode == HttpStatusCode.OK)
            {
                JObject jObject = JObject.Parse(responseString);
                if (jObject != null)
                {
                    // These keys are matched literally, angle brackets and suffix included, so the
                    // reply must use exactly these names for Count and Results.
                    _totalCount = (int)jObject["<Count>k__BackingField"];

                    JToken jSearchResult = jObject["<Results>k__BackingField"];

                    // Process the "Results" variable
                    result = jSearchResult.Values<string>();
                    // Each result string is split on semicolons: the advertiser is the second
                    // part, the brand the third and the product the fourth. Only strings of
                    // exactly two parts create an advertiser, and duplicate two-part strings
                    // create duplicate advertisers. Example: "a;Acme", "a;Acme;Fizz" and
                    // "a;Acme;Fizz;Cola" give one advertiser, Acme.
                    List<AdvertiserBrandProduct> advertiserList = result.Where(i => i.Split(';').Length == 2).Select(ab => new AdvertiserBrandProduct()

                    {
                        Advertiser = ab.Split(';').Skip(1).FirstOrDefault()
                    }).ToList();
                    foreach (AdvertiserBrandProduct item in advertiserList)
                    {
                        // Takes the third part of every string for this advertiser and keeps one
                        // Brand per distinct name. Two-part strings yield a null name, which the
                        // next line drops. In the example this leaves the single brand Fizz.
                        item.Brands = result.Where(i => i.Split(';').Skip(1).FirstOrDefault() == item.Advertiser).Select(b => new Brand()
                        {
                            BrandName = b.Split(';').Skip(2).FirstOrDefault()
                        }).GroupBy(e => e.BrandName).Select(group => new Brand { BrandName = group.Key }).ToList();

                        item.Brands.RemoveAll(e => e.BrandName == null);

                        foreach (Brand brands in item.Brands)
                        {
                            // Products are the fourth parts of strings that match both advertiser
                            // and brand, and they are not de-duplicated. Three-part strings give
                            // null and are removed next, so Fizz ends up with [Cola].
                            brands.Product = result.Where(i => i.Split(';').Skip(1).FirstOrDefault() == item.Advertiser && i.Split(';').Skip(2).FirstOrDefault() == brands.BrandName).Select(i => i.Split(';').Skip(3).FirstOrDefault()).ToList();
                            brands.Product.RemoveAll(e => e == null);
                        }
                    }

                    advertisers = advertiserList;
                }
            }
            else
            {
                // A failed reply is first parsed as HTML. If it has any comment node, everything
                // after the last "<!--", including the closing marker and any text after it,
                // becomes the exception message.
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(responseString);
                if (doc.DocumentNode.Descendants("#comment").Any())
                {
                    throw new Exception(responseString.Substring(responseString.LastIndexOf("<!--") + 4));
                }
                // Otherwise the body is read as a JSON ApiException, and its message and stack
                // trace are joined without a separator. A body that is not JSON makes
                // DeserializeObject throw instead.
                var apiException = JsonConvert.DeserializeObject<ApiException>(responseString);
                throw new Exception(apiException.ExceptionMessage + apiException.StackTrace);
            }
            return advertisers;
        }

        /// <summary>
        /// Gets the brand.
        /// </summary>
        /// <param name="searchField">The search field.</param>
        /// <param name="searchTerm">The search term.</param>
        /// <param name="groupBy">The group by.</param>
        /// <returns> List of Brand</returns>
        public IEnumerable<Brand> GetBrand(KeywordTypes searchField, string searchTerm, string groupBy)
        {
            IEnumerable<string> result = null;
            IEnumerable<Brand> brands = null;

            var response = PostData<Search>(_advertiserSearchApi, _advertiserProxyHelper.BuildSearch(searchField, searchTerm, groupBy));
            var content = response.Content;
            string responseString = content.ReadAsStringAsync().Result;
            response.Dispose();

            if (response.StatusCode == HttpStatusCode.OK)
            {
                JObject jObject = JObject.Parse(responseString);

                if (jObject != null)
                {
                    _totalCount = (int)jObject["<Count>k__BackingField"];

                    JToken jSearchResult = jObject["<Results>k__BackingField"];

                    // Process the "Results" variable
                    result = jSearchResult.Values<string>();

                    // Uses the same layout shifted by one: a two-part string names a brand in its
                    // second part, and the third part of strings sharing that brand is a product.
                    // Example: "b;Fizz" and "b;Fizz;Cola" give brand Fizz with products [Cola].
                    List<Brand> advertiserList = result.Where(i => i.Split(';').Length == 2).Select(ab => new Brand()

                    {
                        BrandName = ab.Split(';').Skip(1).FirstOrDefault()
                    }).ToList();

                    foreach (Brand item in advertiserList)
                    {
                        item.Product = result.Where(i => i.Split(';').Skip(1).FirstOrDefault() == item.BrandName).Select(i => i.Split(';').Skip(2).FirstOrDefault()).ToList();
                        item.Product.RemoveAll(e => e == null);
                    }

                    brands = advertiserList;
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
            return brands;
        }

        /// <summary>
        /// Gets the product list.
        /// </summary>
        /// <param name="searchField">The search field.</param>
        /// <param name="searchTerm">The search term.</param>
        /// <param name="groupBy">The group by.</param>
        /// <returns>List of String</returns>
        public IEnumerable<string> GetProductList(KeywordTypes searchField, string searchTerm, string groupBy)
        {
            IEnumerable<string> result = null;
            var response = PostData<Search>(_advertiserSearchApi, _advertiserProxyHelper.BuildSearch(searchField, searchTerm, groupBy));
            var content = response.Content;
            string responseString = content.ReadAsStringAsync().Result;
            response.Dispose();

            // Process the "Results" variable

            if (response.StatusCode == HttpStatusCode.OK)
            {
                JObject jObject = JObject.Parse(responseString);
                if (jObject != null)
                {
                    _totalCount = (int)jObject["<Count>k__BackingField"];

                    JToken jSearchResult = jObject["<Results>k__BackingField"];

                    // Returns the raw result strings unsplit; the sequence is read lazily from the
                    // parsed token each time it is enumerated.
                    result = jSearchResult.Values<string>();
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
    }
}
