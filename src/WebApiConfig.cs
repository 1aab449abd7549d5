/*
 * Registers Web API formatters and attribute routes: the XML and default JSON formatters are
 * removed, then a JsonFormatter and a CipherMediaFormatter are added in that order, and tracing is
 * enabled.
 */
using Bratevik.WebApi.Lib;
using System.Web.Http;

namespace Bratevik.WebApi
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Json Media Formatter
            config.Formatters.Remove(config.Formatters.XmlFormatter);
            config.Formatters.Remove(config.Formatters.JsonFormatter);

            config.Formatters.Add(new JsonFormatter());

            // Cipher Media Formatter
            config.Formatters.Add(new CipherMediaFormatter());

            // Web API routes
            config.MapHttpAttributeRoutes();

            config.EnableSystemDiagnosticsTracing();
        }
    }
}
