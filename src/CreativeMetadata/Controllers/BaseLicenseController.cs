/*
 * Base Web API controller whose actions must pass CustomAuthorization, exposing a settable License
 * for the request.
 */
using Bratevik.WebApi.App_Start;
using Bratevik.WebApi.DAL.Models;
using System.Web.Http;

namespace Bratevik.WebApi.CreativeMetadata.Controllers
{
    /// <summary>  
    /// Base License Controller.    
    /// </summary>    
    [CustomAuthorization]
    public class BaseLicenseController : ApiController
    {
        public License License { get; set; }
    }
}
