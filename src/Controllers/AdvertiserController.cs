/*
 * Serves three POST searches over advertisers, brands and product names, each a thin call into one
 * generic helper with its own data-service method and not-found message. The helper checks the
 * term and stores it on the injected service. It then runs the method with the caller's licence
 * from BaseLicenseController and maps the outcome to 200 with the list, 400, 404 or 500.
 */
using Bratevik.WebApi.CreativeMetadata.Controllers;
using Bratevik.WebApi.DAL.Models;
using Bratevik.WebApi.Helpers;
using Bratevik.WebApi.Models;
using Bratevik.WebApi.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Description;

namespace Bratevik.WebApi.Controllers
{
    [RoutePrefix("api/advertiser")]
    public class AdvertiserController : BaseLicenseController
    {
        #region Constructors

        private IAdvertiserDataService _advertiserDataService;
        public AdvertiserController(IAdvertiserDataService advertiserDataService)
            : base()
        {
            _advertiserDataService = advertiserDataService;
        }

        #endregion Constructors

        #region Post methods
        /// <summary>
        /// The advertisers matching the search term, with their brands and products.
        /// </summary>
        [Route("")]
        [HttpPost()]
        [ResponseType(typeof(List<AdvertiserBrandProduct>))]
        public HttpResponseMessage Post([FromBody]AdvertiserParam param)
        {
            // The method group is passed unevaluated; LookUp calls it only after setting the
            // search term.
            return LookUp(param, _advertiserDataService.GetAdvertisers, "No Advertiser found for the given Search Term");
        }

        /// <summary>
        /// The brands matching the search term, with their products.
        /// </summary>
        [Route("brands")]
        [HttpPost()]
        [ResponseType(typeof(List<Brand>))]
        public HttpResponseMessage GetBrands([FromBody]AdvertiserParam param)
        {
            return LookUp(param, _advertiserDataService.GetBrands, "No Brand found for the given Search Term");
        }

        /// <summary>
        /// The names of the products matching the search term.
        /// </summary>
        [Route("products")]
        [HttpPost()]
        [ResponseType(typeof(List<string>))]
        public HttpResponseMessage GetProducts([FromBody]AdvertiserParam param)
        {
            return LookUp(param, _advertiserDataService.GetProducts, "No Product found for the given Search Term");
        }
        #endregion Post methods

        private HttpResponseMessage LookUp<T>(AdvertiserParam param, Func<License, IEnumerable<T>> lookUp, string notFound)
        {
            try
            {
                // A missing body or a blank term gives 400 before the service is touched; the ?.
                // keeps a null param from throwing.
                if (string.IsNullOrWhiteSpace(param?.SearchTerm))
                    return UtilityHelper.ExceptionMessage("Invalid Search Term", HttpStatusCode.BadRequest);

                // The term reaches the service as state rather than as an argument, so it must be
                // set before lookUp runs.
                _advertiserDataService.SearchTerm = param.SearchTerm;
                // The sequence is enumerated once, and a null result from the service counts as no
                // match, like an empty one.
                var result = lookUp(License)?.ToList();

                if (result != null && result.Count > 0)
                    return this.Request.CreateResponse<List<T>>(HttpStatusCode.OK, result);
                else
                    return UtilityHelper.ExceptionMessage(notFound, HttpStatusCode.NotFound);
            }
            catch (ApplicationException appEx)
            {
                // Only an ApplicationException becomes a 500 with its message; any other exception
                // leaves the action.
                return UtilityHelper.ExceptionMessage(appEx.Message, HttpStatusCode.InternalServerError);
            }
        }
    }
}
