using Elmah;
using System.Web.Http.Filters;

namespace Bratevik.WebApi.App_Start
{
    /// <summary>
    /// Signals every unhandled exception of an action to Elmah.
    /// </summary>
    public class ElmahErrorAttribute : ExceptionFilterAttribute
    {
        public override void OnException(HttpActionExecutedContext actionExecutedContext)
        {
            if (actionExecutedContext.Exception != null)
                ErrorSignal.FromCurrentContext().Raise(actionExecutedContext.Exception);
            base.OnException(actionExecutedContext);
        }
    }
}
