  /*
   * Base class for proxies that call a remote JSON service through one HttpClient per instance.
   * The client is configured from Settings with a base address, a timeout, a custom message
   * handler and an X-ManagementDatabase header sent on every request. Derived classes use the
   * blocking PostData and GetData helpers and can add headers through _headers.
   */
  using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Text;
using Bratevik.WebApi.Handlers;
using Newtonsoft.Json;

namespace Bratevik.WebApi.Proxies
{
    public abstract class BaseServiceProxy
    {
        readonly HttpClient _service;
        readonly JsonMediaTypeFormatter _formatter;
        protected HttpRequestHeaders _headers;

        protected BaseServiceProxy()
        {
            // Every request passes through CreativeMeatadataHandler before it reaches the network.
            _service = HttpClientFactory.Create(new CreativeMeatadataHandler());

            _service.BaseAddress = new Uri(Settings.BaseUrl);
            // This TimeSpan constructor takes days, hours, minutes and seconds, so ServiceTimeout
            // is read as seconds and a value of 30 gives a 30-second timeout.
            _service.Timeout = new System.TimeSpan(0, 0, 0, Settings.ServiceTimeout);

            // Objects are written with $id/$ref markers and reference loops are kept, so cyclic
            // graphs serialize instead of throwing.
            _formatter = new JsonMediaTypeFormatter
            {
                SerializerSettings =
                {
                    PreserveReferencesHandling = PreserveReferencesHandling.Objects, ReferenceLoopHandling = ReferenceLoopHandling.Serialize
                }
            };
            // Checked after the client is built; a missing value stops construction of every
            // derived proxy.
            if(String.IsNullOrEmpty(Settings.ManagementDatabase))
            {
                throw new InvalidOperationException("Management database setting was not supplied");
            }
            _service.DefaultRequestHeaders.Add("X-ManagementDatabase", Settings.ManagementDatabase);
            _headers = _service.DefaultRequestHeaders;
        }

        public HttpResponseMessage PostData<T>(string api, T data) 
        {
            // .Result blocks the caller until the response arrives, and failures come back wrapped
            // in an AggregateException.
            return _service.PostAsync(api, data, _formatter).Result;
        }

        public HttpResponseMessage GetData(string api)
        {
            return _service.GetAsync(api).Result;
        }

        public HttpResponseMessage PostData(string api, System.Collections.Generic.Dictionary<string, object> content)
        {
            // This overload serializes with JsonConvert's default settings, so the
            // reference-preserving formatter above does not apply.
            var jsonString = JsonConvert.SerializeObject(content);
            
            var container = new StringContent(jsonString, Encoding.UTF8, "application/json");

            return _service.PostAsync(api, container).Result;
        }

    }
}
