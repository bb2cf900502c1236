/*
 * Sets up this module's container. Three controller types are each registered with a per-request
 * lifetime and then exposed as a Web API host. After that, the service info type is registered as
 * a discovery endpoint. Both consumer initialization hooks have empty bodies.
 */
using System.Threading.Tasks;
using VelnoLin.Common;
using VelnoLin.Services.Facade.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.ServiceDiscovery;
using Evvovik.Api.AppServices.V1.Discovery;
using Evvovik.Api.AppServices.V1.HiddenFeatures;
using Evvovik.Api.AppServices.V1.Media;
using Evvovik.Api.AppServices.V1.Patients;

namespace Evvovik.Api.AppServices.V1
{
    /// <summary>
    /// Registers the patient, media and internal feature controllers as Web API hosts within the
    /// EvvovikApi module context, and publishes the service info for discovery.
    /// </summary>
    [OwsFacadeContext(ModuleExecutionContext.EvvovikApi)]
    internal class AppServicesFacadeStub : OwsFacadeStub
    {
        public override void RegisterComponents(IOwsContainer container)
        {
            // The registrar is resolved once and reused for all three hosts.
            var webApiRegistrar = container.Resolve<IWebApiRegistrar>();
            // Each controller is registered in the container before its host is registered. The
            // patient controller receives its data services and address resolver through its
            // constructor.
            container.Fluent(c => c.RegisterType<PatientServiceImplementation>().PerRequest());
            webApiRegistrar.RegisterWebApiHost<PatientServiceImplementation>();
            container.Fluent(c => c.RegisterType<MediaServiceImplementation>().PerRequest());
            webApiRegistrar.RegisterWebApiHost<MediaServiceImplementation>();
            container.Fluent(c => c.RegisterType<InternalFeaturesController>().PerRequest());
            webApiRegistrar.RegisterWebApiHost<InternalFeaturesController>();
            container.RegisterDiscoveryServiceEndpoint<AppServiceV1ServiceInfo>();
        }

        public override void InitializeFacadeConsumers(IOwsContainer container)
        {
        }

        public override Task InitializeFacadeConsumersAsync(IOwsContainer container, TaskScheduler taskScheduler)
        {
            // Task.Run queues the empty body on the default thread pool scheduler, so the passed
            // taskScheduler argument is not used.
            return Task.Run(() =>
            {
            });
        }
    }
}
