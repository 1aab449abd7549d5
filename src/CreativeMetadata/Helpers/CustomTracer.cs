/*
 * Implements Web API's ITraceWriter by building a trace record for each trace that is not Off and
 * writing a plain-text summary of it through Logger.Info. Trace fills the record through the
 * framework's callback, then WriteTrace formats the message, method, URL, token presence, category
 * and operation.
 */
using Bratevik.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web.Http.Tracing;

namespace Bratevik.WebApi.CreativeMetadata.Helpers
{
    public class CustomTracer : ITraceWriter
    {

        public void Trace(HttpRequestMessage request, string category, TraceLevel level, Action<TraceRecord> traceAction)
        {
            if (level != TraceLevel.Off)
            {
                // When the callback is a closure, its captured object is serialized to JSON and
                // appended to the category, with reference loops skipped and dates written in ISO
                // format.
                if (traceAction != null && traceAction.Target != null)
                {
                    category = category + Environment.NewLine + "Action Parameters : " + JsonConvert.SerializeObject(traceAction.Target, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore, Converters = { new IsoDateTimeConverter() } });
                }
                TraceRecord record = new TraceRecord(request, category, level);
                // The callback runs after the record is created and before WriteTrace, so any
                // message or operation it sets is included in the output.
                traceAction?.Invoke(record);
                WriteTrace(record);
            }
        }

        protected void WriteTrace(TraceRecord record)
        {
            StringBuilder log = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(record.Message))

                log.Append(record.Message + Environment.NewLine);
            if (record.Request != null)
            {
                if (record.Request.Method != null)

                    log.Append("Method: " + (Convert.ToString(record.Request.Method) + Environment.NewLine));
                if (record.Request.RequestUri != null)

                    log.Append("URL: " + Convert.ToString(record.Request.RequestUri) + Environment.NewLine);
                // Only the presence of a Token header is logged; its value is replaced with
                // [redacted].
                if (record.Request.Headers != null && record.Request.Headers.Contains("Token") && record.Request.Headers.GetValues("Token") != null && record.Request.Headers.GetValues("Token").FirstOrDefault() != null)

                    log.Append("Token: [redacted]" + Environment.NewLine);
            }
            if (!string.IsNullOrWhiteSpace(record.Category))

                log.Append(record.Category);
            if (!string.IsNullOrWhiteSpace(record.Operator))

                log.Append(" " + record.Operator).Append(" ").Append(record.Operation);

            Logger.Info(log + Environment.NewLine);
        }
    }
}
