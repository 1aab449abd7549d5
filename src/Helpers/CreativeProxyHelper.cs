/*
 * Turns the API's filter and paging values into Portfolio Search objects, and also formats query
 * strings and media-file listings. Both search builders start from NewSearch, which sets the
 * application mode, search mode, site and digital premium flag on the search and its filters and
 * asks for occurrences. BuildSearch then adds paging and the when, advertiser, category and media
 * filters, while BuildKeywordSearch asks for the creative with a given id.
 */
using Bratevik.WebApi.Enums;
using Bratevik.WebApi.Models;
using Bratevik.WebApi.Proxies;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bratevik.WebApi.Helpers
{
    public class CreativeProxyHelper
    {
        /// <summary>
        /// Builds the Portfolio search for the filters, asking for one page of pageSize creatives.
        /// </summary>
        public Search BuildSearch(List<WhenFilterOptions> whenFilterOptions, List<AdvertiserBrandProdParam> advertiser, List<CategoryHeirarchy> categoryHeirarchy, List<SourceEnum> medium, int page, int pageSize, ApplicationMode applicationMode, int searchMode, bool allowDigitalPremium, int siteId)
        {
            var search = NewSearch(applicationMode, searchMode, siteId, allowDigitalPremium);
            // page counts from 1: page 3 with pageSize 20 skips 40 and takes 20.
            search.Skip = (page - 1) * pageSize;
            search.Take = pageSize;
            search.Filters.WhenFilterOptions = whenFilterOptions;
            // A null list leaves the filter null, not empty, and each entry becomes one hierarchy
            // string.
            search.Filters.AdvertiserHierarchies = advertiser?.Select(a => Hierarchy(a.Advertiser, a.Brand, a.Product)).ToList();
            search.Filters.CategoryHierarchies = categoryHeirarchy?.Select(c => Hierarchy(c.Sector, c.Market, c.SubMarket)).ToList();
            // Each medium is sent as its enum value in text, so a member with value 2 becomes "2".
            search.Filters.MediaTypes = medium?.Select(m => new MediaSelectedFilter { Media = ((int)m).ToString() }).ToList();
            return search;
        }

        /// <summary>
        /// Builds the Portfolio search for one creative by its id.
        /// </summary>
        public Search BuildKeywordSearch(ApplicationMode applicationMode, int searchMode, string creativeId, int siteId, bool allowDigitalPremium)
        {
            var search = NewSearch(applicationMode, searchMode, siteId, allowDigitalPremium);
            // One result is asked for, and Skip keeps its default.
            search.Take = 1;
            search.Filters.KeyWordCategories = new List<KeywordTypes> { KeywordTypes.CreativeID };
            search.Filters.KeywordSearchTerm = creativeId;
            search.Filters.KeywordRawTerm = creativeId;
            search.Filters.KeywordTokens = new List<string> { creativeId };
            return search;
        }

        /// <summary>
        /// Writes the parameters as a query string.
        /// </summary>
        public string DictionaryToParameters(Dictionary<string, object> parameters)
        {
            // Keys are written as they are, while values go through Convert.ToString and escaping:
            // {a: 1, b: "x y"} gives a=1&b=x%20y.
            return string.Join("&", parameters.Select(p => p.Key + "=" + Uri.EscapeDataString(Convert.ToString(p.Value) ?? "")));
        }

        /// <summary>
        /// Lists the thumbnail, under the thumbnail web root, and the source files of a creative.
        /// </summary>
        public CreativeMediaFiles PopulateSmdMediaFiles(string thumbnail, ICollection<SourceFileListing> sourceFiles)
        {
            return new CreativeMediaFiles
            {
                Thumbnail = string.IsNullOrEmpty(thumbnail) ? null : Settings.ThumbnailWebRoot + thumbnail,
                SourceFiles = sourceFiles ?? new List<SourceFileListing>()
            };
        }

        private static Search NewSearch(ApplicationMode applicationMode, int searchMode, int siteId, bool allowDigitalPremium)
        {
            return new Search
            {
                IncludeOccurances = true,
                ApplicationMode = (int)applicationMode,
                SearchMode = searchMode,
                Filters = new SearchFilters
                {
                    ApplicationMode = applicationMode,
                    SearchMode = searchMode,
                    SiteID = siteId,
                    AllowDigitalPremium = allowDigitalPremium
                }
            };
        }

        // "Advertiser;Brand;Product": a level left out stays empty, trailing empty levels are dropped.
        private static string Hierarchy(params string[] levels)
        {
            // For example, ("A", "B", null) gives "A;B" and ("A", null, "P") gives "A;;P".
            return string.Join(";", levels).TrimEnd(';');
        }
    }
}
