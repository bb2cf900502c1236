using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dependencies;
using System.Web.Http.Dispatcher;
using VelnoLin.Services.Facade.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace SidexisRestService.WebHosting
{
    /// <summary>
    /// Collects the Web API controllers that the facades register, and makes the Web API server that serves their
    /// attribute routes with the controllers taken from the container.
    /// </summary>
    public class WebApiRegistrar : IWebApiRegistrar
    {
        private readonly List<Type> _controllerTypes = new List<Type>();

        public IReadOnlyList<Type> ControllerTypes
        {
            get
            {
                lock (_controllerTypes)
                {
                    return _controllerTypes.ToList();
                }
            }
        }

        public void RegisterWebApiHost<TController>() where TController : IHttpController
        {
            lock (_controllerTypes)
            {
                if (!_controllerTypes.Contains(typeof(TController)))
                {
                    _controllerTypes.Add(typeof(TController));
                }
            }
        }

        /// <summary>
        /// The Web API server of the registered controllers, under <paramref name="virtualPathRoot"/> (the path of the
        /// app services' base URL).
        /// </summary>
        public HttpServer CreateServer(IOwsContainer container, string virtualPathRoot)
        {
            var configuration = new HttpConfiguration(new HttpRouteCollection(virtualPathRoot));
            configuration.Services.Replace(typeof(IHttpControllerTypeResolver), new RegisteredControllerTypeResolver(ControllerTypes.ToList()));
            configuration.DependencyResolver = new ContainerDependencyResolver(container);
            configuration.IncludeErrorDetailPolicy = IncludeErrorDetailPolicy.LocalOnly;
            configuration.MapHttpAttributeRoutes();
            configuration.EnsureInitialized();
            return new HttpServer(configuration);
        }

        private sealed class RegisteredControllerTypeResolver : IHttpControllerTypeResolver
        {
            private readonly ICollection<Type> _types;

            public RegisteredControllerTypeResolver(ICollection<Type> types)
            {
                _types = types;
            }

            public ICollection<Type> GetControllerTypes(IAssembliesResolver assembliesResolver) => _types;
        }

        /// <summary>
        /// Web API's services from the container: the controllers always (the container builds them), other services
        /// where the container has them registered; the rest are Web API's defaults.
        /// </summary>
        private sealed class ContainerDependencyResolver : IDependencyResolver
        {
            private readonly IOwsContainer _container;

            public ContainerDependencyResolver(IOwsContainer container)
            {
                _container = container;
            }

            public object GetService(Type serviceType)
            {
                if (typeof(IHttpController).IsAssignableFrom(serviceType) || _container.IsTypeRegistered(serviceType))
                {
                    return _container.Resolve(serviceType);
                }

                return null;
            }

            public IEnumerable<object> GetServices(Type serviceType)
            {
                return _container.IsTypeRegistered(serviceType) ? _container.ResolveAll(serviceType) : Enumerable.Empty<object>();
            }

            public IDependencyScope BeginScope() => this;

            public void Dispose()
            {
            }
        }
    }
}
