// Stand-in for Microsoft.AspNet.WebApi.Tracing (EnableSystemDiagnosticsTracing), which is not served here:
// it writes Web API's trace records to System.Diagnostics.Trace.
using System.Net.Http;
using System.Web.Http.Tracing;

namespace System.Web.Http
{
    public static class HttpConfigurationTracingExtensions
    {
        public static SystemDiagnosticsTraceWriter EnableSystemDiagnosticsTracing(this HttpConfiguration configuration)
        {
            var traceWriter = new SystemDiagnosticsTraceWriter();
            configuration.Services.Replace(typeof(ITraceWriter), traceWriter);
            return traceWriter;
        }
    }
}

namespace System.Web.Http.Tracing
{
    public class SystemDiagnosticsTraceWriter : ITraceWriter
    {
        public void Trace(HttpRequestMessage request, string category, TraceLevel level, Action<TraceRecord> traceAction)
        {
            // Only Off is dropped, so Debug records are written too, whereas the library's writer
            // skips levels below its MinimumLevel, which is Info by default.
            if (level == TraceLevel.Off)
                return;
            var record = new TraceRecord(request, category, level);
            traceAction?.Invoke(record);
            Diagnostics.Trace.WriteLine($"{record.Level} {request?.Method} {request?.RequestUri} {record.Operator} {record.Operation} {record.Message}", category);
        }
    }
}
