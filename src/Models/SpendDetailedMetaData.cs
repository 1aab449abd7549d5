/*
 * Extends SpendMetaData with sector, market, submarket, brand and product strings, as returned by
 * the detailed spend query.
 */
using System.Web;

namespace Bratevik.WebApi.Models
{
    public class SpendDetailedMetaData : SpendMetaData
    {
        public string Sector { get; set; }
        public string Market { get; set; }
        public string Submarket { get; set; }
        public string Brand { get; set; }
        public string Product { get; set; }
    }
}
