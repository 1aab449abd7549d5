/*
 * Declares an HttpClientHandler subclass that can only be constructed inside its own assembly; its
 * SendAsync override passes each request and cancellation token unchanged to the base handler.
 */
using Bratevik.Resources.Settings;
using Bratevik.WebApi.Lib;
using Bratevik.WebApi.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Bratevik.WebApi.Handlers
{
    public class CreativeMeatadataHandler : HttpClientHandler
    {
        internal CreativeMeatadataHandler() : base()
        {}
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            return base.SendAsync(request, cancellationToken);
        }
    }
}
