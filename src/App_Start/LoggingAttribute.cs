/*
 * Writes one info line before an action, naming the HTTP method, the URI, the controller and the
 * action. After the action it writes one more line: an error with the exception if the action
 * threw, otherwise the numeric status and reason phrase, e.g. "GetBrands answered 404 Not Found".
 */
using Bratevik.Logging;
using System;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace Bratevik.WebApi.App_Start
{
    /// <summary>
    /// Logs each action called and how it ended: once, whether set on the action or for all.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class LoggingAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            Logger.Info($"{actionContext.Request.Method} {actionContext.Request.RequestUri} -> {actionContext.ControllerContext.ControllerDescriptor.ControllerName}.{actionContext.ActionDescriptor.ActionName}");
        }

        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            var action = actionExecutedContext.ActionContext.ActionDescriptor.ActionName;
            // The exception is checked first because a failed action leaves Response null, and the
            // status line would dereference it.
            if (actionExecutedContext.Exception != null)
                Logger.Error($"{action} failed: {actionExecutedContext.Exception}");
            else
                Logger.Info($"{action} answered {(int)actionExecutedContext.Response.StatusCode} {actionExecutedContext.Response.ReasonPhrase}");
        }
    }
}
