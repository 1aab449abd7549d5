/*
 * Configures the Web API application once at startup: it creates the global request throttler,
 * wires SimpleInjector so the services and repositories live for one async scope per request, then
 * adds the error and logging filters, route configuration and MVC areas, and starts the logger
 * from an app setting.
 */
using Bratevik.Logging;
using Bratevik.WebApi.App_Start;
using Bratevik.WebApi.CreativeMetadata.Services;
using Bratevik.WebApi.DAL.Interfaces;
using Bratevik.WebApi.DAL.Repositories;
using Bratevik.WebApi.Services;
using SimpleInjector;
using SimpleInjector.Integration.WebApi;
using SimpleInjector.Lifestyles;
using System.Configuration;
using System.Threading;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;

namespace Bratevik.WebApi.CreativeMetadata
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            // globalThrottler is static and hence only one instance per appdomain, no matter how many instance of the service
            Globals.globalThrottler = new SemaphoreSlim(Globals.maxConcurrencyGlobal, Globals.maxConcurrencyGlobal);
            var container = new Container();
            // AsyncScopedLifestyle ties each Scoped registration to the request's async scope, so
            // one CreativeMetadataService instance, with its mutable properties, serves a whole
            // request.
            container.Options.DefaultScopedLifestyle = new AsyncScopedLifestyle();

            container.Register<ICreativeMetadataService, CreativeMetadataService>(Lifestyle.Scoped);
            container.Register<ISpendDataService, SpendDataService>(Lifestyle.Scoped);
            container.Register<IAdvertiserDataService, AdvertiserDataService>(Lifestyle.Scoped);
            container.Register<ILicenseManagementRepository, LicenseManagementRepository>(Lifestyle.Scoped);
            container.Register<IPortfolioManagementRepository, PortfolioManagementRepository>(Lifestyle.Scoped);

            container.RegisterWebApiControllers(GlobalConfiguration.Configuration);

            // Verify builds every registration now, so a missing dependency fails at startup
            // instead of on the first request.
            container.Verify();
            GlobalConfiguration.Configuration.DependencyResolver = new SimpleInjectorWebApiDependencyResolver(container);


            // Both filters are global and apply to every Web API action.
            GlobalConfiguration.Configuration.Filters.Add(new Bratevik.WebApi.App_Start.ElmahErrorAttribute());
            GlobalConfiguration.Configuration.Filters.Add(new LoggingAttribute());
            GlobalConfiguration.Configure(WebApiConfig.Register);


            AreaRegistration.RegisterAllAreas();

            Logger.Init(ConfigurationManager.AppSettings["Log4NetDefaultConfigLocation"]);
            Logger.Info("Logging started.");
        }
    }
}
