/*
 * Pairs one advertiser name with its list of Brand entries and their products.
 */
using System.Collections.Generic;
using System.Web;

namespace Bratevik.WebApi.Models
{
    public class AdvertiserBrandProduct
    {
        public string Advertiser { get; set; }
        public List<Brand> Brands { get; set; }
    }
}
