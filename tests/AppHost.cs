using Bratevik.WebApi.CreativeMetadata;
using Bratevik.WebApi.CreativeMetadata.Controllers;
using Bratevik.WebApi.DAL.Models;
using Bratevik.WebApi.Models;
using Npgsql;
using System;
using System.Configuration;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dependencies;
using System.Web.Http.Dispatcher;

namespace Bratevik.WebApi.Tests
{
    /// <summary>
    /// Starts the application once, as the host does (Application_Start, its container and Web API configuration),
    /// and builds its controllers for a request behind the licence check: the caller hands in the License.
    /// </summary>
    public static class AppHost
    {
        /// <summary>
        /// A static constructor, so the application starts at most once per AppDomain, before the
        /// first member of this class is used. Every test shares that one application and its
        /// settings.
        /// </summary>
        static AppHost()
        {
            // Outside a web host, Mono's HttpRuntime swaps the configuration system for one that finds no
            // Web.config: keep the test assembly's (a copy of src/Web.config).
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            var configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            // Reading a setting forces the configuration system to load, so the field holds it
            // before HttpRuntime replaces it. This throws if appSettings is empty.
            ConfigurationManager.AppSettings.Get(0);
            ClientConfig = configSystem.GetValue(null);
            // Running HttpRuntime's static constructor here makes its swap happen now, where the
            // next line can undo it, rather than at its first later use.
            RuntimeHelpers.RunClassConstructor(typeof(HttpRuntime).TypeHandle);
            configSystem.SetValue(null, ClientConfig);
            // The host's resolver asks the BuildManager, which knows no assemblies outside a web host.
            GlobalConfiguration.Configuration.Services.Replace(typeof(IAssembliesResolver), new DefaultAssembliesResolver());
            new Application().Start();
        }

        private static readonly object ClientConfig;

        /// <summary>
        /// Application_Start is protected, so it is reached through a subclass.
        /// </summary>
        private class Application : WebApiApplication
        {
            public void Start()
            {
                Application_Start();
            }
        }

        public static HttpConfiguration Configuration => GlobalConfiguration.Configuration;

        /// <summary>
        /// A controller from the application's container, in the dependency scope of a POST to the url,
        /// with the action's descriptors as Web API selects them.
        /// </summary>
        public static Call<T> Controller<T>(string action, string url, License license) where T : BaseLicenseController
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url);
            request.SetConfiguration(Configuration);
            // HttpContext.Current is replaced on every call, so response headers such as
            // X-Pagination must be read before the next controller is built.
            HttpContext.Current = new HttpContext(new HttpRequest("", url, new Uri(url).Query.TrimStart('?')), new HttpResponse(new StringWriter()));
            request.Properties["MS_HttpContext"] = new HttpContextWrapper(HttpContext.Current);

            // The mapping is keyed by the type name without "Controller":
            // CreativeMetadataController gives "CreativeMetadata".
            var descriptor = Configuration.Services.GetHttpControllerSelector().GetControllerMapping()[typeof(T).Name.Replace("Controller", "")];
            var scope = request.GetDependencyScope();
            var controller = (T)scope.GetService(typeof(T));
            controller.ControllerContext = new HttpControllerContext { Configuration = Configuration, Request = request, ControllerDescriptor = descriptor, Controller = controller };
            // An unknown action name leaves the descriptor unset without error. Where several
            // actions share the name, the last one is kept.
            foreach (var actionDescriptor in Configuration.Services.GetActionSelector().GetActionMapping(descriptor)[action])
                controller.ActionContext.ActionDescriptor = actionDescriptor;
            // The licence is set directly, so the licence check itself never runs.
            controller.License = license;
            return new Call<T>(controller, scope, request);
        }

        /// <summary>
        /// A licence object as the licence check would hand it on; no licence is stored anywhere.
        /// </summary>
        public static License License(int encrypt = 0, string publicKey = null)
        {
            // Next's upper bound is exclusive, so Id and SiteId lie in 100000 to 899999. Rows a
            // test stores under its SiteId are told apart by it.
            var random = new Random();
            return new License { Id = random.Next(100000, 900000), WebApiKey = Guid.NewGuid(), MembershipId = "member-" + random.Next(), SiteId = random.Next(100000, 900000), SearchMode = 0, Encrypt = encrypt, PublicKey = publicKey };
        }

        public static void Execute(string sql, params object[] values)
        {
            // Values bind in order as @p0, @p1 and so on. Each statement opens its own connection
            // and runs outside any transaction.
            using (var connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings[Definitions.ConnectionStrings.ApiServiceConnectionString].ConnectionString))
            using (var command = new NpgsqlCommand(sql, connection))
            {
                for (var i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("p" + i, values[i]);
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Sets an application setting for the length of a test.
        /// </summary>
        public static IDisposable Setting(string key, string value)
        {
            // The settings are read anew from the loaded configuration at each use.
            var configuration = (System.Configuration.Configuration)ClientConfig.GetType().GetField("cfg", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ClientConfig);
            // This changes the loaded configuration in memory only, for the whole AppDomain, until
            // disposed. The key must already exist, or setting is null here.
            var setting = configuration.AppSettings.Settings[key];
            var old = setting.Value;
            setting.Value = value;
            return new Restore(() => setting.Value = old);
        }

        private class Restore : IDisposable
        {
            private readonly Action _restore;
            public Restore(Action restore) { _restore = restore; }
            public void Dispose() { _restore(); }
        }
    }

    public sealed class Call<T> : IDisposable
    {
        public Call(T controller, IDependencyScope scope, HttpRequestMessage request)
        {
            Controller = controller;
            Scope = scope;
            Request = request;
        }

        public T Controller { get; }
        public IDependencyScope Scope { get; }
        public HttpRequestMessage Request { get; }

        /// <summary>
        /// Only the request is disposed; the controller and the scope are left as they are.
        /// </summary>
        public void Dispose()
        {
            Request.Dispose();
        }
    }
}
