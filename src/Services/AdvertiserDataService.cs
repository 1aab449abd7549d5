/*
 * Fetches advertiser, brand and product lists for a license through AdvertiserDataProxy, filtered
 * by the SearchTerm property, which must be set before each call. Each method repeats the same
 * setup: it encrypts the license's site id with CryptographicService, then builds a new proxy from
 * the license's API key, membership id and the encrypted site id. The three methods differ only in
 * keyword type, the proxy method called and the path string passed.
 */
using Bratevik.Resources.Settings;
using Bratevik.WebApi.DAL.Models;
using Bratevik.WebApi.Enums;
using Bratevik.WebApi.Handlers;
using Bratevik.WebApi.Models;
using HtmlAgilityPack;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Bratevik.WebApi.Services
{
    public class AdvertiserDataService : IAdvertiserDataService
    {
        /// <summary>
        /// State shared by all three methods; whatever value it holds, including null, is passed to
        /// the proxy as is.
        /// </summary>
        public string SearchTerm { get; set; }
        public IEnumerable<AdvertiserBrandProduct> GetAdvertisers(License license)
        {
            ICryptographicService cryptoService = new CryptographicService();
            string siteId = license.SiteId.ToString();
            // The proxy receives the site id only in the Base64 form produced by Cryptor.Encrypt,
            // never as plain text.
            siteId = cryptoService.Encrypt(siteId);
            var membershipId = license.MembershipId;
            AdvertiserDataProxy proxy = new AdvertiserDataProxy(license.WebApiKey.ToString(), membershipId, siteId);
            // Returns the proxy's result directly, with no filtering or copying.
            var list = proxy.GetAdvertiser(KeywordTypes.Company, SearchTerm, "advertiserPath");
            return list;
        }

        public IEnumerable<Brand> GetBrands(License license)
        {
            ICryptographicService cryptoService = new CryptographicService();
            string siteId = license.SiteId.ToString();
            siteId = cryptoService.Encrypt(siteId);
            var membershipId = license.MembershipId;
            AdvertiserDataProxy proxy = new AdvertiserDataProxy(license.WebApiKey.ToString(), membershipId, siteId);
            var list = proxy.GetBrand(KeywordTypes.Brand, SearchTerm, "brandPath");
            return list;
        }

        public IEnumerable<string> GetProducts(License license)
        {
            ICryptographicService cryptoService = new CryptographicService();
            string siteId = license.SiteId.ToString();
            siteId = cryptoService.Encrypt(siteId);
            var membershipId = license.MembershipId;
            AdvertiserDataProxy proxy = new AdvertiserDataProxy(license.WebApiKey.ToString(), membershipId, siteId);
            var list = proxy.GetProductList(KeywordTypes.Product, SearchTerm, "product");
            return list;
        }
    }
}
