  /*
   * Exposes POST endpoints under api/creative that search creative metadata, list matching record
   * ids, and return one creative's details, occurrences, media file description or media as a zip
   * that may be PGP-encrypted. Each action validates its body and copies any filters onto the
   * injected ICreativeMetadataService. It then checks the License from BaseLicenseController and
   * stores the license's public key and encrypt flag in HttpContext.Current.Items before calling
   * the service. The two search actions read the service's TotalCount after the call to compute
   * page counts and add an X-Pagination header. ApplicationExceptions from the service become 500
   * responses through UtilityHelper.ExceptionMessage.
   */
  using Bratevik.WebApi.App_Start;
  using Bratevik.WebApi.CreativeMetadata.Controllers;

using Bratevik.Logging;
using Bratevik.WebApi.CreativeMetadata;
using Bratevik.WebApi.CreativeMetadata.Services;
using Bratevik.WebApi.DAL.Interfaces;
using Bratevik.WebApi.DAL.Models;
using Bratevik.WebApi.Helpers;
using Bratevik.WebApi.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;
using System.Web.Http.Routing;

namespace Bratevik.WebApi.Controllers
{
    [RoutePrefix("api/creative")]
    public class CreativeMetadataController :  BaseLicenseController
    {
        /// <summary>
        /// The actions assign filter properties on this service before each call and read its
        /// TotalCount only after the call, so that order must be kept.
        /// </summary>
        ICreativeMetadataService _creativeMetadataService;
        ILicenseManagementRepository _repository;

        public CreativeMetadataController(ICreativeMetadataService creativeMetadataService,
            ILicenseManagementRepository repository)
        {
            _creativeMetadataService = creativeMetadataService;
            _repository = repository;

        }
        /// <summary>
        /// This is the very primary method. It gets all the creative related meta data.
        /// It accepts the POST paramters for the Creative search and query for meta data from the 
        /// search database and constructs a list of meta data and sends it back to the caller.
        /// 
        /// If no data found, then sends back the Not found message.
        /// </summary>
        /// <param name="param">The creative search parameters</param>        
        /// <returns>List of Creative Meta data.</returns>

        [Route("", Name ="GetCreatives")]
        [HttpPost()]
        [ResponseType(typeof(List<CreativeMetaData>))]
        [Logging]
        public HttpResponseMessage GetCreatives([FromBody]CreativeParam param , int? page =1 )
        {
            // Assigned inside the background task below; if the license check fails, the action
            // returns before this is read.
            List<CreativeMetaData> result = null;
            int totalPages;
            try
            {
                // At least any one parameter should be passed to search the creative data
                if (param == null || !param.GetType().GetProperties().Any(property => property.CanRead && property.Name != "ApiKey" && property.GetValue(param, null) != null))
                    return UtilityHelper.ExceptionMessage("At least one search filter should be set.", HttpStatusCode.BadRequest);

                // Advertisers, sectors and medium are always copied, even when null. The date
                // filters are set only when supplied, so an absent date leaves whatever value the
                // service already holds.
                _creativeMetadataService.Advertiser = param.Advertisers;
                _creativeMetadataService.Sector = param.Sectors;
                _creativeMetadataService.Medium = param.Medium;
                if (param.CreativeStartDate != null) _creativeMetadataService.CreativeStartDate = param.CreativeStartDate.Value;

                if (param.CreativeEndDate != null) _creativeMetadataService.CreativeEndDate = param.CreativeEndDate.Value;

                if (param.EventStartDate != null) _creativeMetadataService.OccurrenceStartDate = param.EventStartDate.Value;
                if (param.EventEndDate != null) _creativeMetadataService.OccurrenceEndDate =  param.EventEndDate.Value;


                // The nullable page can still bind to null despite its default, and that case is
                // treated as page 1.
                if (!page.HasValue) page = 1;

                string apiKey;
                if (License != null)
                {
                    // These per-request items pass the license's key and encryption flag to code
                    // downstream of the action; GetMediaFilesZipped reads the encrypt entry back.
                    HttpContext.Current.Items.Add("publicKey", License.PublicKey);
                    HttpContext.Current.Items.Add("encrypt", License.Encrypt);

                    apiKey = param.ApiKey;
                    // Blocks until the global throttler has a free slot, which bounds how many
                    // metadata searches run at once across requests. The matching Release sits in
                    // the task's finally block, so a throwing service call still frees its slot.
                    Globals.globalThrottler.Wait();
                    // Logs the configured maximum and the number of slots left after this request
                    // took one.
                    Logger.Error("Max Threads  Allowed for API = " + Globals.maxConcurrencyGlobal);
                    Logger.Error("Remaining Threads = " + Globals.globalThrottler.CurrentCount);
                    // The service call runs on a pool thread while this request thread waits for
                    // it, so the action stays synchronous. An exception thrown inside reaches the
                    // caller from Wait wrapped in an AggregateException, not as the
                    // ApplicationException caught below.
                    var apiTask = Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            result = _creativeMetadataService.GetCreativeMetadata(License, page.Value);
                        }
                        finally
                        {
                            Globals.globalThrottler.Release();
                        }
                    });
                    apiTask.Wait();
                }
                else
                    return UtilityHelper.ExceptionMessage("Invalid API Key", System.Net.HttpStatusCode.BadRequest);

                // Metadata pages hold 1000 records. A TotalCount of 2500 gives ceil(2.5) = 3
                // pages, so pages 1 to 3 pass and page 4 is rejected below.
                totalPages = (int)Math.Ceiling((double)_creativeMetadataService.TotalCount / 1000);

                // When TotalCount is 0, totalPages is 0 and this check is skipped, so the request
                // falls through to the empty-result 404 instead of a page error.
                if (page > totalPages && totalPages > 0)
                {
                    return UtilityHelper.ExceptionMessage("Invalid Page Number", System.Net.HttpStatusCode.BadRequest);

                }

                if (result != null && result.Count > 0)
                {
                  
                    UrlHelper urlHelper = new UrlHelper(Request);

                    // The route has no page segment, so Link puts page into the query string. Only
                    // page is carried, which means a client following the link must post the same
                    // filter body again. Page 1 gets an empty previous link.
                    var prevLink = page > 1 ? urlHelper.Link("GetCreatives", new
                    {
                        
                        page = page - 1
                    }) : "";

                    // Empty on the last page, for example page 3 of 3.
                    var nextLink = page < totalPages ? urlHelper.Link("GetCreatives", new
                    {
                        
                        page = page + 1
                    }) : "";

                    var paginationHeader = new
                    {
                        
                        totalCount = _creativeMetadataService.TotalCount,
                        totalPages = totalPages,
                        PrevPageLink = prevLink,
                        nextPageLink = nextLink
                    };
                    // Written to the ASP.NET response directly, not to the returned
                    // HttpResponseMessage. The JSON holds totalCount, totalPages and the two
                    // links.
                    HttpContext.Current.Response.AddHeader("X-Pagination",
                        JsonConvert.SerializeObject(paginationHeader));

                    return this.Request.CreateResponse<List<CreativeMetaData>>(System.Net.HttpStatusCode.OK, result);
                }
                else
                    return UtilityHelper.ExceptionMessage("No Creative Data found for the given Date", System.Net.HttpStatusCode.NotFound);

            }
            catch (FormatException Fex)
            {
                // Date values that fail to parse surface as a FormatException and become a 400
                // with a hint about the yyyymmdd form.
                return UtilityHelper.ExceptionMessage("Invalid date format supplied as part of the url.Try with yyyymmdd format.", System.Net.HttpStatusCode.BadRequest);

            }
            catch (ApplicationException appEx)
            {
                // Service-level failures become a 500 that carries the exception's own message.
                return UtilityHelper.ExceptionMessage(appEx.Message, System.Net.HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// This method is similar to the GetCreatives() method but in this case return all the parent record ids of the creatives
        /// that we find for the input parameter in the request
        /// 
        /// If no data found, then sends back the Not found message.
        /// </summary>
        /// <param name="param">The creative search parameters</param>        
        /// <returns>List of PArent record Ids</returns>

        [Route("creativeIds", Name = "GetCreativeRecordNums")]
        [HttpPost()]
        [ResponseType(typeof(IEnumerable<string>))]
        public HttpResponseMessage GetCreativeRecordNums([FromBody]CreativeParam param, int? page=1)
        {
            // Follows the same flow as GetCreatives, but the service call runs directly on the
            // request thread, without the global throttler.
            IEnumerable<string> result = null;
            int totalPages;
            try
            {
                // At least any one parameter should be passed to search the creative data
                if (param == null || !param.GetType().GetProperties().Any(property => property.CanRead && property.Name != "ApiKey" && property.GetValue(param, null) != null))
                    return UtilityHelper.ExceptionMessage("At least one search filter should be set.", HttpStatusCode.BadRequest);

                _creativeMetadataService.Advertiser = param.Advertisers;
                _creativeMetadataService.Sector = param.Sectors;
                _creativeMetadataService.Medium = param.Medium;
                if (param.CreativeStartDate != null)
                    _creativeMetadataService.CreativeStartDate = param.CreativeStartDate.Value;

                if (param.CreativeEndDate != null)
                    _creativeMetadataService.CreativeEndDate = param.CreativeEndDate.Value;
                if (param.EventStartDate != null) _creativeMetadataService.OccurrenceStartDate = param.EventStartDate.Value;
                if (param.EventEndDate != null) _creativeMetadataService.OccurrenceEndDate =param.EventEndDate.Value;
                

                if (!page.HasValue) page = 1;

                if (License != null)
                {
                    HttpContext.Current.Items.Add("publicKey", License.PublicKey);
                    HttpContext.Current.Items.Add("encrypt", License.Encrypt);

                    result = _creativeMetadataService.GetCreativeRecordNums(License, page.Value);
                }
                else
                    return UtilityHelper.ExceptionMessage("Invalid API Key", System.Net.HttpStatusCode.BadRequest);

                // Record-id pages hold 10000 ids, ten times the metadata page size, so 25000 ids
                // give 3 pages.
                totalPages = (int)Math.Ceiling((double)_creativeMetadataService.TotalCount / 10000);

                if (page > totalPages && totalPages > 0)
                {
                    return UtilityHelper.ExceptionMessage("Invalid Page Number", System.Net.HttpStatusCode.BadRequest);

                }

                // ToList is needed because result is only an IEnumerable. A lazy sequence is
                // enumerated here and again when the response is serialized.
                if (result != null && result.ToList().Count > 0)
                {
                    UrlHelper urlHelper = new UrlHelper(Request);

                    // Links use this action's own route name, so paging stays on the creativeIds
                    // endpoint.
                    var prevLink = page > 1 ? urlHelper.Link("GetCreativeRecordNums", new
                    {
                        
                        page = page - 1
                    }) : "";

                    var nextLink = page < totalPages ? urlHelper.Link("GetCreativeRecordNums", new
                    {
                        
                        page = page + 1
                    }) : "";

                    var paginationHeader = new
                    {
                        
                        totalCount = _creativeMetadataService.TotalCount,
                        totalPages = totalPages,
                        PrevPageLink = prevLink,
                        nextPageLink = nextLink
                    };
                    HttpContext.Current.Response.AddHeader("X-Pagination",
                        JsonConvert.SerializeObject(paginationHeader));

                    return this.Request.CreateResponse<IEnumerable<string>>(System.Net.HttpStatusCode.OK, result);
                }
                else
                    return UtilityHelper.ExceptionMessage("No Creative Data found for the given Date", System.Net.HttpStatusCode.NotFound);

            }
            catch (FormatException Fex)
            {
                return UtilityHelper.ExceptionMessage("Invalid date format supplied as part of the url.Try with yyyymmdd format.", System.Net.HttpStatusCode.BadRequest);

            }
            catch (ApplicationException appEx)
            {
                return UtilityHelper.ExceptionMessage(appEx.Message, System.Net.HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Returns one creative's metadata by id. No pagination is done, and no filter properties
        /// are set on the service.
        /// </summary>
        [Route("details", Name = "GetCreativeDetails")]
        [HttpPost()]
        [ResponseType(typeof(CreativeMetaData))]
        public HttpResponseMessage GetCreativeDetails([FromBody]CreativeDetailsParam param)
        {
            CreativeMetaData result = null;

            try
            {
                // The null-conditional access sends both a missing body and a missing id down the
                // 400 branch.
                var creativeID = param?.CreativeID;
                if (string.IsNullOrEmpty(creativeID))
                {
                    return UtilityHelper.ExceptionMessage("Invalid Creative Id", System.Net.HttpStatusCode.BadRequest);
                }
                if (License != null)
                {
                    HttpContext.Current.Items.Add("publicKey", License.PublicKey);
                    HttpContext.Current.Items.Add("encrypt", License.Encrypt);
                    result = _creativeMetadataService.GetCreativeDetails(License, creativeID);
                }
                else
                    return UtilityHelper.ExceptionMessage("Invalid API Key", System.Net.HttpStatusCode.BadRequest);

                // Only null counts as not found here, because a single object has no count to
                // check.
                if (result != null)
                {
                    return this.Request.CreateResponse<CreativeMetaData>(System.Net.HttpStatusCode.OK, result);
                }
                else
                    return UtilityHelper.ExceptionMessage("No Creative Data found for the given Creative ID", System.Net.HttpStatusCode.NotFound);
            }
            
            catch (ApplicationException appEx)
            {
                return UtilityHelper.ExceptionMessage(appEx.Message, System.Net.HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Lists the occurrences of one creative, optionally narrowed by an occurrence date range.
        /// </summary>
        [Route("occurrences", Name = "GetOccurrences")]
        [HttpPost()]
        [ResponseType(typeof(List<CreativeOccurrenceMetaData>))]
        public HttpResponseMessage GetOccurrences([FromBody]CreativeOccurrenceParam param)
        {
            List<CreativeOccurrenceMetaData> result = null;

            try
            {
                var creativeID = param?.CreativeID;
                if (string.IsNullOrEmpty(creativeID))
                {
                    return UtilityHelper.ExceptionMessage("Invalid Creative Id", System.Net.HttpStatusCode.BadRequest);
                }
                // param is known to be non-null here, because a null body has already returned
                // through the id check.
                var occurrenceStartDate = param.OccurrenceStartDate;
                var occurrenceEndDate = param.OccurrenceEndDate;

                // Each bound is applied on its own, so a request may give only a start or only an
                // end.
                if (occurrenceStartDate != null) _creativeMetadataService.OccurrenceStartDate = occurrenceStartDate.Value;
                if (occurrenceEndDate != null) _creativeMetadataService.OccurrenceEndDate = occurrenceEndDate.Value;

                if (License != null)
                {
                    HttpContext.Current.Items.Add("publicKey", License.PublicKey);
                    HttpContext.Current.Items.Add("encrypt", License.Encrypt);
                    result = _creativeMetadataService.GetOccurrences(License, creativeID);
                }
                else
                    return UtilityHelper.ExceptionMessage("Invalid API Key", System.Net.HttpStatusCode.BadRequest);

                // An empty list is treated like null and reported as a 404.
                if (result != null && result.Count > 0)
                {
                    return this.Request.CreateResponse<List<CreativeOccurrenceMetaData>>(System.Net.HttpStatusCode.OK, result);
                }
                else
                    return UtilityHelper.ExceptionMessage("No Occurrence Data found for the given Creative ID", System.Net.HttpStatusCode.NotFound);
            }

            catch (ApplicationException appEx)
            {
                return UtilityHelper.ExceptionMessage(appEx.Message, System.Net.HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Returns the media file description for a creative as JSON; the zipped variant below
        /// returns an archive instead.
        /// </summary>
        [Route("mediaFiles", Name = "GetMediaFiles")]
        [HttpPost()]
        [ResponseType(typeof(CreativeMediaFiles))]
        [Logging]
        public HttpResponseMessage GetMediaFiles([FromBody]CreativeDetailsParam param)
        {
            CreativeMediaFiles result = null;

            try
            {
                var creativeID = param?.CreativeID;

                if (string.IsNullOrEmpty(creativeID))
                {
                    return UtilityHelper.ExceptionMessage("Invalid Creative Id", System.Net.HttpStatusCode.BadRequest);
                }
                if (License != null)
                {
                    HttpContext.Current.Items.Add("publicKey", License.PublicKey);
                    HttpContext.Current.Items.Add("encrypt", License.Encrypt);

                    result = _creativeMetadataService.GetMediaFiles(License, creativeID);
                }
                else
                    return UtilityHelper.ExceptionMessage("Invalid API Key", System.Net.HttpStatusCode.BadRequest);
                if (result != null)
                {
                    return this.Request.CreateResponse<CreativeMediaFiles>(System.Net.HttpStatusCode.OK, result);
                }
                else
                    return UtilityHelper.ExceptionMessage("No Media files found for the given Creative ID", System.Net.HttpStatusCode.NotFound);
            }
            catch (ApplicationException appEx)
            {
                return UtilityHelper.ExceptionMessage(appEx.Message, System.Net.HttpStatusCode.InternalServerError);
            }
        }

        [Route("mediafileszipped", Name = "GetMediaFilesZipped")]
        [HttpPost()]
        [Logging]
        public async Task<HttpResponseMessage> GetMediaFilesZipped([FromBody]CreativeDetailsParam param)
        {
            // The Ionic zip archive comes from the service and is only saved here, either into
            // memory for encryption or straight to the response.
            Ionic.Zip.ZipFile zip = null;

            try
            {
                var creativeID = param?.CreativeID;

                if (string.IsNullOrEmpty(creativeID))
                {
                    return UtilityHelper.ExceptionMessage("Invalid Creative Id", System.Net.HttpStatusCode.BadRequest);
                }
                if (License !=  null)
                {
                    HttpContext.Current.Items.Add("publicKey", License.PublicKey);
                    HttpContext.Current.Items.Add("encrypt", License.Encrypt);

                    zip = _creativeMetadataService.GetMediaFilesZipped(License, creativeID);
                }
                else
                    return UtilityHelper.ExceptionMessage("Invalid API Key", System.Net.HttpStatusCode.BadRequest);
                if (zip != null)
                {
                    // Reads back the flag stored a few lines above; it counts as set only when its
                    // string form is exactly "1".
                    bool encrypt = HttpContext.Current.Items["encrypt"].ToString() == "1";
                    if (encrypt)
                    {
                        // The archive is encrypted to the license holder's public key, so only the
                        // matching private key can open it.
                        PgpCore.EncryptionKeys encryptionKeys = new PgpCore.EncryptionKeys(License.PublicKey);
                        PgpCore.PGP pgp = new PgpCore.PGP(encryptionKeys);

                        using (Stream inputStream = new MemoryStream())
                        {
                            // The whole zip is written to memory first. The position is then reset
                            // to 0 so encryption reads from the start; without the reset it would
                            // read from the end and get no bytes.
                            zip.Save(inputStream);
                            inputStream.Position = 0;
                            using (var outputFileStream = new MemoryStream())
                            {
                                await pgp.EncryptStreamAsync(inputStream, outputFileStream, true, true, "name");
                                // The encrypted bytes are copied out before the using blocks
                                // dispose both memory streams.
                                var dataBytes = outputFileStream.ToArray();
                                var result = new HttpResponseMessage(System.Net.HttpStatusCode.OK)
                                {
                                    Content = new ByteArrayContent(dataBytes)
                                };
                                // The .zip.pgp name marks the attachment as an encrypted zip.
                                result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                                {
                                    FileName = param.CreativeID + ".zip.pgp"
                                };
                                result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                                return result;
                            }
                        }

                    }
                    else
                    {
                        // PushStreamContent defers the write until Web API sends the body, so
                        // zip.Save runs after this action has returned and writes straight to the
                        // response stream. Closing the stream is what marks the body as complete.
                        var writer = new PushStreamContent((stream, content, context) =>
                        {
                            zip.Save(stream);
                            stream.Close();
                        });
                        var result = new HttpResponseMessage(System.Net.HttpStatusCode.OK)
                        {
                            Content = writer
                        };
                        result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                        {
                            FileName = param.CreativeID + ".zip"
                        };
                        result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                        return result;
                    }

                }
                else
                    return UtilityHelper.ExceptionMessage("No Media files found for Creative ID " + param.CreativeID, System.Net.HttpStatusCode.NotFound);
            }
            catch (ApplicationException appEx)
            {
                return UtilityHelper.ExceptionMessage(appEx.Message, System.Net.HttpStatusCode.InternalServerError);
            }
        }

    }
}
