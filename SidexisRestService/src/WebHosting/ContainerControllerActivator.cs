using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace SidexisRestService.WebHosting
{
    /// <summary>
    /// Creates the data services' controllers from the server's container, so they get the services the configurations
    /// and modules registered.
    /// </summary>
    public class ContainerControllerActivator : IControllerActivator
    {
        private readonly IOwsContainer _container;

        public ContainerControllerActivator(IOwsContainer container)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
        }

        public object Create(ControllerContext context)
        {
            return _container.Resolve(context.ActionDescriptor.ControllerTypeInfo.AsType());
        }

        public void Release(ControllerContext context, object controller)
        {
            (controller as IDisposable)?.Dispose();
        }
    }
}
