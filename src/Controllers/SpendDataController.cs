  /*
   * Exposes two POST endpoints under api/spend that return spend data for a date range, one in a
   * basic shape and one in a detailed shape. Both copy the range onto the injected
   * ISpendDataService and narrow the license's access definitions to those matching the current
   * controller and action. They then store the license's key and encrypt flag in the request
   * items, call the service and map a null result to 404. A FormatException becomes a 400 and an
   * ApplicationException becomes a 500.
   */
  using Bratevik.WebApi.CreativeMetadata.Controllers;
using Bratevik.WebApi.DAL.Interfaces;
using Bratevik.WebApi.DAL.Models;
using Bratevik.WebApi.Helpers;
using Bratevik.WebApi.Models;
using Bratevik.WebApi.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;

namespace Bratevik.WebApi.Controllers
{
    [RoutePrefix("api/spend")]
    public class SpendDataController : BaseLicenseController
    {
        #region Constructors

        private ISpendDataService _spendDataService;
        private ILicenseManagementRepository _repository;
        /// <summary>
        /// The repository supplies the per-license access definitions that each action filters
        /// before calling the service.
        /// </summary>
        public SpendDataController(ISpendDataService spendDataService, ILicenseManagementRepository repository)
            : base()
        {
            _spendDataService = spendDataService;
            _repository = repository;
        }

        #endregion Constructors

        #region GET Post methods
        [Route("")]
        [HttpPost()]

        [ResponseType(typeof(List<SpendMetaData>))]
        public HttpResponseMessage Post([FromBody]SpendParam param)
        {
            List<SpendMetaData> spendData = null;

            try
            {
                // With no body both dates are null, so the defaults below apply: start becomes the
                // current UTC time and end is set equal to start.
                var spendStartDate = param?.SpendStartDate;
                var spendEndDate = param?.SpendEndDate;

                // Default to current date if the start date is not passed in.
                if (spendStartDate == null) _spendDataService.SpendStartDate = DateTime.UtcNow;
                else
                    _spendDataService.SpendStartDate = (DateTime)spendStartDate;

                // Default to start date if the end date is not passed in
                if (spendEndDate == null) _spendDataService.SpendEndDate = _spendDataService.SpendStartDate;
                else
                    _spendDataService.SpendEndDate = (DateTime)spendEndDate;

                // Keeps only the definitions whose method and controller names match this
                // action's, compared in lower case. For this action that means Post on SpendData,
                // so each endpoint sees only the definitions recorded for it.
                License.LicenseAccessDefintions = _repository.GetLicenseAccessDefinitions(License.Id)
                        .Where(ad => ad.MethodName.ToLower() == ActionContext.ActionDescriptor.ActionName.ToLower()
                        && ad.ControllerName.ToLower() == ControllerContext.ControllerDescriptor.ControllerName.ToLower()).ToList();

                if (License != null)
                {
                    HttpContext.Current.Items.Add("publicKey", License.PublicKey);
                    HttpContext.Current.Items.Add("encrypt", License.Encrypt);

                    spendData = _spendDataService.GetSpendData(License);
                }

                // Only null yields a 404; an empty list is returned as 200 with an empty array,
                // unlike the creative endpoints.
                if (spendData != null)
                {
                    return this.Request.CreateResponse<List<SpendMetaData>>(HttpStatusCode.OK, spendData);
                }
                else
                    return UtilityHelper.ExceptionMessage("No Spend Data found for the given Date", HttpStatusCode.NotFound);

            }
            catch (FormatException Fex)
            {
                return UtilityHelper.ExceptionMessage("Invalid date format supplied as part of the url.Try with yyyymmdd format.", HttpStatusCode.BadRequest);
            }
            catch (ApplicationException appEx)
            {
                return UtilityHelper.ExceptionMessage(appEx.Message, HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Follows the same flow as Post, but the service returns detailed records. Access
        /// definitions are matched against GetSpendReportWithAdnlInfo here, so definitions recorded
        /// under Post do not apply.
        /// </summary>
        [Route("v2")]
        [HttpPost()]
        [ResponseType(typeof(List<SpendDetailedMetaData>))]
        public HttpResponseMessage GetSpendReportWithAdnlInfo([FromBody]SpendParam param)
        {
            List<SpendDetailedMetaData> spendData = null;

            try
            {
                var spendStartDate = param?.SpendStartDate;
                var spendEndDate = param?.SpendEndDate;

                // Default to current date if the start date is not passed in.
                if (spendStartDate == null) _spendDataService.SpendStartDate = DateTime.UtcNow;
                else
                    _spendDataService.SpendStartDate = (DateTime)spendStartDate;

                // Default to start date if the end date is not passed in
                if (spendEndDate == null) _spendDataService.SpendEndDate = _spendDataService.SpendStartDate;
                else
                    _spendDataService.SpendEndDate = (DateTime)spendEndDate;

                License.LicenseAccessDefintions = _repository.GetLicenseAccessDefinitions(License.Id)
                        .Where(ad => ad.MethodName.ToLower() == ActionContext.ActionDescriptor.ActionName.ToLower()
                        && ad.ControllerName.ToLower() == ControllerContext.ControllerDescriptor.ControllerName.ToLower()).ToList();

                if (License != null)
                {
                    HttpContext.Current.Items.Add("publicKey", License.PublicKey);
                    HttpContext.Current.Items.Add("encrypt", License.Encrypt);
                    spendData = _spendDataService.GetSpendDataWithAddInfo(License);
                }

                if (spendData != null)
                {
                    return this.Request.CreateResponse<List<SpendDetailedMetaData>>(HttpStatusCode.OK, spendData);
                }
                else
                    return UtilityHelper.ExceptionMessage("No Spend Data found for the given Date", HttpStatusCode.NotFound);

            }
            catch (FormatException Fex)
            {
                return UtilityHelper.ExceptionMessage("Invalid date format supplied as part of the url.Try with yyyymmdd format.", HttpStatusCode.BadRequest);
            }
            catch (ApplicationException appEx)
            {
                return UtilityHelper.ExceptionMessage(appEx.Message, HttpStatusCode.InternalServerError);
            }
        }

        #endregion GET Post methods
    }
}
