using System.Threading.Tasks;
using VelnoLin.Services.Facade.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;

namespace Evvovik.Api.AppServices.V4
{
    /// <summary>
    /// Registers the version 4 patient, settings and viewset services as Web API hosts within the EvvovikApi module context, as version 1's
    /// facade does for its controllers.
    /// </summary>
    [OwsFacadeContext(ModuleExecutionContext.EvvovikApi)]
    internal class AppServicesFacadeStubV4 : OwsFacadeStub
    {
        public override void RegisterComponents(IOwsContainer container)
        {
            container.Fluent(c => c.RegisterType<V4PatientServiceFacade>().PerRequest());
            container.Resolve<IWebApiRegistrar>().RegisterWebApiHost<V4PatientServiceFacade>();
            container.Fluent(c => c.RegisterType<V4SettingsServiceFacade>().PerRequest());
            container.Resolve<IWebApiRegistrar>().RegisterWebApiHost<V4SettingsServiceFacade>();
            container.Fluent(c => c.RegisterType<V4ViewsetServiceFacade>().PerRequest());
            container.Resolve<IWebApiRegistrar>().RegisterWebApiHost<V4ViewsetServiceFacade>();
        }

        public override void InitializeFacadeConsumers(IOwsContainer container)
        {
        }

        public override Task InitializeFacadeConsumersAsync(IOwsContainer container, TaskScheduler taskScheduler)
        {
            return Task.CompletedTask;
        }
    }
}
