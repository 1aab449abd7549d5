/*
 * Holds three category level strings: sector, market and sub-market.
 */
using System.Web;

namespace Bratevik.WebApi.Models
{
    public class CategoryHeirarchy
    {
        public string Sector { get; set; }
        public string Market { get; set; }
        public string SubMarket { get; set; }
    }
}
