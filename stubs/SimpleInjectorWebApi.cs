// Stand-in for SimpleInjector.Integration.WebApi (RegisterWebApiControllers and
// SimpleInjectorWebApiDependencyResolver): the package served here (3.2.2) does not fit SimpleInjector 4.9.1.
using SimpleInjector.Diagnostics;
using SimpleInjector.Lifestyles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using System.Web.Http.Dependencies;

namespace SimpleInjector.Integration.WebApi
{
    public static class SimpleInjectorWebApiExtensions
    {
        /// <summary>
        /// Registers, as transient, every controller type that Web API finds for the configuration.
        /// </summary>
        public static void RegisterWebApiControllers(this Container container, HttpConfiguration configuration)
        {
            var services = configuration.Services;
            foreach (var controllerType in services.GetHttpControllerTypeResolver().GetControllerTypes(services.GetAssembliesResolver()))
            {
                var registration = Lifestyle.Transient.CreateRegistration(controllerType, container);
                registration.SuppressDiagnosticWarning(DiagnosticType.DisposableTransientComponent, "Web API disposes the controllers it creates.");
                container.AddRegistration(controllerType, registration);
            }
        }
    }

    /// <summary>
    /// Resolves Web API's services from the container; each request's scope is an async scope.
    /// </summary>
    public sealed class SimpleInjectorWebApiDependencyResolver : IDependencyResolver
    {
        private readonly Container _container;
        private readonly Scope _scope;

        public SimpleInjectorWebApiDependencyResolver(Container container) : this(container, null)
        {
        }

        private SimpleInjectorWebApiDependencyResolver(Container container, Scope scope)
        {
            _container = container;
            _scope = scope;
        }

        public IDependencyScope BeginScope()
        {
            return new SimpleInjectorWebApiDependencyResolver(_container, AsyncScopedLifestyle.BeginScope(_container));
        }

        public object GetService(Type serviceType)
        {
            return ((IServiceProvider)_container).GetService(serviceType);
        }

        public IEnumerable<object> GetServices(Type serviceType)
        {
            var all = (IEnumerable<object>)((IServiceProvider)_container).GetService(typeof(IEnumerable<>).MakeGenericType(serviceType));
            return all ?? Enumerable.Empty<object>();
        }

        public void Dispose()
        {
            _scope?.Dispose();
        }
    }
}
