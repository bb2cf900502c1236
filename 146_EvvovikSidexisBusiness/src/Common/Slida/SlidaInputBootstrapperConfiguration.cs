using Evvovik.Sidexis.SlidaCore.Contracts.ProcessingCommon;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace Evvovik.Sidexis.Business.Common.Slida
{
    /// <summary>
    /// Registers the station's SLIDA services and its one SLIDA input handler, which follows
    /// <see cref="Contracts.Events.ProcessSlidaInputEvent"/> from the start on. The services are made anew for each
    /// processing of the input.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client, RestRole.Host)]
    public class SlidaInputBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Register<ISlidaPatientService, SlidaPatientService>();
            container.Register<ISlidaMediaService, SlidaMediaService>();
            container.Register<ISlidaWorkflowService, SlidaWorkflowService>();
            container.Register<ISlidaOrderService, SlidaOrderService>();
            container.RegisterSingletonInstance<ISlidaLogger, SlidaLogger>();
            container.RegisterSingletonInstance<SlidaInputHandler>();
        }

        public override void InitializeComponents(IOwsContainer container)
        {
            container.Resolve<SlidaInputHandler>();
        }
    }
}
