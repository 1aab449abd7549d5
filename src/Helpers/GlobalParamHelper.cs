/*
 * Holds two process-wide tables: a map from source property names to the names they are given, and
 * a list of property names to leave out. The static constructor fills both once, on first use of
 * the class, and adds a different set of cost and category entries depending on the configured
 * application mode.
 */
using System.Collections.Generic;
using Bratevik.WebApi.Proxies;
using Bratevik.WebApi.Enums;

namespace Bratevik.WebApi.Helpers
{
    public static class GlobalParamHelper
    {
        private static Dictionary<string, string> _propertyMappings;

        private static List<string> _ignorePropList;

        public static Dictionary<string, string> PropertyMappings
        {
            get { return _propertyMappings; }
        }

        /// <summary>
        /// The getter returns the shared list itself, so a change made by one caller is seen by
        /// every later caller.
        /// </summary>
        public static List<string> IgnorePropList
        {
            get { return _ignorePropList; }
        }

        static GlobalParamHelper()
        {
            _ignorePropList = new List<string> { "OEG", "TB", "LRPage", "PageNo", "Totpages" };

            _propertyMappings = new Dictionary<string, string>
            {
                {"OccurenceDate", "EventDateTime"},
                {"positionblock", "PositionInAdBreak"},
                {"numberblock", "SpotsInAdBreak"},
                {"blockcode", "GfkAdBreak"},
                {"VirtualDirectoryPath", "FilePath"},
                {"pageEquiv", "PageEquivalent"}
            };

            // Settings.ApplicationMode is read only once, when the type initialises. Cost2 maps to
            // CostEUR in the German modes but to CostUSD in all others. The keys added in either
            // branch differ from the base ones, which matters because Dictionary.Add throws on a
            // duplicate key.
            if (Settings.ApplicationMode == ApplicationMode.PortfolioGermany
                || Settings.ApplicationMode == ApplicationMode.PortfolioGermanyMedia)
            {
                _propertyMappings.Add("Cost2", "CostEUR");

                _propertyMappings.Add("Category1", "Sector");
                _propertyMappings.Add("Category2", "Market");
                _propertyMappings.Add("Category3", "SubMarket");

                _ignorePropList.AddRange(new List<string> { "Cost1", "Cost3", "Category4", "Category5", "Category6" });
            }
            else
            {
                _propertyMappings.Add("Cost1", "CostGBP");
                _propertyMappings.Add("Cost2", "CostUSD");
                _propertyMappings.Add("Cost3", "CostEUR");

                _propertyMappings.Add("BannerFormat", "FileType");

                _ignorePropList.AddRange(new List<string>
                {
                    "MediaAgency",
                    "MediaAgencyGroup",
                    "CreativeOccurrences",
                    "Postcode",
                    "NielsenCode",
                    "Advertiser"
                });
            }
        }
    }
}
