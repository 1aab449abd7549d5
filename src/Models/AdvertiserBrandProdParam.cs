/*
 * Holds three plain strings naming an advertiser, a brand and a product.
 */
using System.Web;

namespace Bratevik.WebApi.Models
{
    public class AdvertiserBrandProdParam
    {
        public string Advertiser { get; set; }
        public string Brand { get; set; }
        public string Product { get; set; }
    }
}
