/*
 * Tests the three advertiser look-ups of AdvertiserController (Post, GetBrands and GetProducts),
 * each on a controller that AppHost builds for a POST to the advertiser url with a newly made
 * licence. LookUp picks the action by name and passes an AdvertiserParam holding only the search
 * term. Value requires a 200 answer and unwraps its ObjectContent as a list.
 */
using Bratevik.WebApi.Controllers;
using Bratevik.WebApi.Models;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

namespace Bratevik.WebApi.Tests
{
    public class AdvertiserTests
    {
        /// <summary>
        /// Any action name other than Post or GetBrands calls GetProducts.
        /// </summary>
        private static HttpResponseMessage LookUp(string action, string searchTerm)
        {
            using (var call = AppHost.Controller<AdvertiserController>(action, "http://localhost/api/advertiser", AppHost.License()))
            {
                var param = new AdvertiserParam { SearchTerm = searchTerm };
                return action == "Post" ? call.Controller.Post(param) : action == "GetBrands" ? call.Controller.GetBrands(param) : call.Controller.GetProducts(param);
            }
        }

        private static List<T> Value<T>(HttpResponseMessage response)
        {
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // The cast throws InvalidCastException when the content's value is not a List<T>.
            return (List<T>)((ObjectContent)response.Content).Value;
        }

        [Fact]
        public void A_term_matching_two_advertisers_returns_both_with_their_brands_and_products()
        {
            var advertisers = Value<AdvertiserBrandProduct>(LookUp("Post", "Nord*"));

            Assert.Equal(new[] { "Nordic Dairy", "Nordlys Energy" }, advertisers.Select(a => a.Advertiser));
            // Each brand is compared as "brand:products" joined by commas, so product order within
            // a brand is checked too.
            Assert.Equal(new[] { "Fjell:Fjell Melk,Fjell Yoghurt", "Skog:Skog Juice" }, advertisers[0].Brands.Select(b => b.BrandName + ":" + string.Join(",", b.Product)));
            Assert.Equal("Nordlys Power", advertisers[1].Brands.Single().Product.Single());
        }

        [Fact]
        public void Brands_come_with_their_products()
        {
            var brands = Value<Brand>(LookUp("GetBrands", "\"Havbris\""));

            Assert.Equal("Havbris", brands.Single().BrandName);
            Assert.Equal(new[] { "Havbris Cruises", "Havbris Flights" }, brands.Single().Product);
        }

        [Fact]
        public void Products_are_found_by_each_word_of_a_quoted_term()
        {
            // Fjell Melk also starts with Fjell, so getting only Fjell Yoghurt shows every word of
            // the quoted term must match.
            Assert.Equal(new[] { "Fjell Yoghurt" }, Value<string>(LookUp("GetProducts", "\"Fjell Yog*\"")));
        }

        [Fact]
        public void An_empty_term_is_refused_and_an_unknown_one_is_not_found()
        {
            // A blank term must be refused with 400. A well-formed term that matches nothing must
            // give 404, not an empty 200 list.
            Assert.Equal(HttpStatusCode.BadRequest, LookUp("Post", " ").StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, LookUp("GetProducts", "Zebra*").StatusCode);
        }
    }
}
