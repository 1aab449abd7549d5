/*
 * Configures a Json.NET Web API formatter that also accepts text/html, writes indented JSON with
 * UTC dates and no reference ids, and labels each response it writes as application/json. A second
 * resolver returns property names exactly as declared.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Web;

namespace Bratevik.WebApi.Lib
{
    public class JsonFormatter : JsonMediaTypeFormatter
    {
        public JsonFormatter()
        {
            // Lets content negotiation pick this formatter when a request asks for text/html, even
            // though the body is still JSON.
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/html"));
            SerializerSettings.PreserveReferencesHandling = PreserveReferencesHandling.None;
            SerializerSettings.DateTimeZoneHandling = DateTimeZoneHandling.Utc;
            SerializerSettings.Formatting = Formatting.Indented;
            SerializerSettings.ContractResolver = new CustomContractResolver();
            
        }

        public override void SetDefaultContentHeaders(Type type, HttpContentHeaders headers, MediaTypeHeaderValue mediaType)
        {
            /* Microsoft bug http://aspnetwebstack.codeplex.com/workitem/1067 */
            base.SetDefaultContentHeaders(type, headers, mediaType);
            // Overwrites the content type the base set for the negotiated media type, so a
            // text/html match still goes out as application/json.
            headers.ContentType = new MediaTypeHeaderValue("application/json");
        }
    }

    public class OrininalContractResolver : DefaultContractResolver
    {
        protected override string ResolvePropertyName(string propertyName)
        {
            // Returns the property name unchanged, so no casing or renaming is applied.
            return propertyName;
        }
    }
}
