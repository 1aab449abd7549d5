// Stand-in for Elmah's ErrorSignal, which is not served here: a raised error is written,
// with the request it broke, to the "Elmah" log4net logger.
using log4net;
using System;
using System.Web;

namespace Elmah
{
    public sealed class ErrorSignal
    {
        private static readonly ILog ErrorLog = LogManager.GetLogger("Elmah");
        private readonly HttpContext _context;

        private ErrorSignal(HttpContext context)
        {
            _context = context;
        }

        public static ErrorSignal FromCurrentContext()
        {
            return new ErrorSignal(HttpContext.Current);
        }

        public void Raise(Exception e)
        {
            ErrorLog.Error($"Unhandled error on {_context?.Request.HttpMethod} {_context?.Request.RawUrl}", e);
        }
    }
}
