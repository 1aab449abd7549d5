/*
 * Rejects with 401 every request whose Token header is absent, is not a Guid, or is not the web
 * api key of a licence, and otherwise puts the found licence on the controller. The licence
 * repository comes from the request's dependency scope, so it must be registered in the container.
 */
using Bratevik.WebApi.CreativeMetadata.Controllers;
using Bratevik.WebApi.DAL.Interfaces;
using Bratevik.WebApi.DAL.Models;
using Bratevik.WebApi.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace Bratevik.WebApi.App_Start
{
    /// <summary>
    /// Lets a request through only with the web api key of a licence in its Token header,
    /// and hands the licence to the controller.
    /// </summary>
    public class CustomAuthorizationAttribute : AuthorizationFilterAttribute
    {
        public override void OnAuthorization(HttpActionContext actionContext)
        {
            License license = null;
            IEnumerable<string> tokens;
            Guid webApiKey;
            // Only the first Token value is parsed, and the repository is asked only when that
            // value is a Guid.
            if (actionContext.Request.Headers.TryGetValues("Token", out tokens) && Guid.TryParse(tokens.FirstOrDefault(), out webApiKey))
            {
                var repository = (ILicenseManagementRepository)actionContext.Request.GetDependencyScope().GetService(typeof(ILicenseManagementRepository));
                license = repository.GetLicense(webApiKey);
            }

            if (license == null)
            {
                // Setting Response ends the pipeline here, so the action never runs.
                actionContext.Response = UtilityHelper.ExceptionMessage("Invalid API Key", HttpStatusCode.Unauthorized);
                return;
            }
            ((BaseLicenseController)actionContext.ControllerContext.Controller).License = license;
        }
    }
}
