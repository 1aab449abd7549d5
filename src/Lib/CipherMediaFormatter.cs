/*
 * A JSON formatter for application/json that reports it can read and write every type, so Web API
 * may choose it for any model.
 */
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System;

namespace Bratevik.WebApi.Lib
{
    public class CipherMediaFormatter : JsonMediaTypeFormatter
    {
        public CipherMediaFormatter()
        {
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("application/json"));
        }

        public override bool CanReadType(Type type)
        {
            return true;
        }
        public override bool CanWriteType(Type type)
        {
            return true;
        }
    }

}
