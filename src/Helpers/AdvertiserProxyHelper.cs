/*
 * Turns a free-text keyword and a keyword field into a Search request object. BuildSearch first
 * normalises the term: a multi-word term that opens with a double quote and holds a wildcard is
 * rewritten into words joined by AND, and any other term passes through unchanged. The result
 * fills all three keyword fields of the filters, and ordering is fixed to _term.
 */
using Bratevik.WebApi.DAL;
using Bratevik.WebApi.Enums;
using Bratevik.WebApi.Models;
using Bratevik.WebApi.Proxies;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace Bratevik.WebApi.Helpers
{
    public class AdvertiserProxyHelper
    {
        public Search BuildSearch(KeywordTypes searchField, string searchTerm, string groupBy)
        {

            var searchSB = new StringBuilder();

            string processedSearchTerm = "";

            var wordList = searchTerm.Split(' ');

            var searchLen = wordList.Length;


            // Only a term of two or more space-separated words that starts with a quote and
            // contains an asterisk is rewritten; each word loses its quotes, and words without an
            // asterisk are quoted again, so "red car* becomes "red" AND car*.
            if (searchLen > 1 && searchTerm.StartsWith("\"") && searchTerm.Contains('*'))
            {
                foreach (var sT in wordList)
                {
                    if (sT.Contains('*'))
                    {

                        searchSB.Append(sT.Replace("\"", "") + " AND ");
                    }
                    else
                    {
                        searchSB.Append("\"" + sT.Replace("\"", "") + "\" AND ");
                    }
                }


                // Every word appended a trailing " AND ", so the last one always exists here and
                // cutting at it drops only that final separator.
                processedSearchTerm = searchSB.ToString().Substring(0, searchSB.ToString().LastIndexOf(" AND "));

            }
            else
            {
                searchSB.Append(searchTerm);

                processedSearchTerm = searchSB.ToString();
            }


            // Counts, versions and filter levels start at zero and flags at false, except that
            // occurrences are requested.
            var search = new Search()
            {
                SearchVersion = 0,
                TotalCount = 0,
                ActiveCompanies = false,
                IncludeExtraInfo = false,
                IncludeOccurances = true,
                AdvertiserFilterLevel = 0,
                RemoveDuplicates = false,
                IsFirstRun = false,
                IsTotalCountOnly = false,
                IsAlert = false,
                //the same as Dev.VO.
                ApplicationMode = (int)ApplicationMode.Escenic,
                SearchMode = (int)SearchMode.Normal,
                Filters = new SearchFilters()
                {
                    KeyWordCategories = new List<KeywordTypes> { searchField },
                    KeywordSearchTerm = processedSearchTerm,
                    KeywordRawTerm = processedSearchTerm,
                    KeywordTokens = new List<string> { processedSearchTerm },
                    GroupBy = groupBy,
                    OrderBy = "_term"

                }
            };


            return search;
        }


    }
}
