using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Rendering.Contracts;

namespace VelnoLin.Business.MediaManagement.Renderers
{
    /// <summary>
    /// Adds the renderer of media (<see cref="MediaBaseModelRendererFactory"/>) to the render
    /// service once the components exist, before the modules add their own factories.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client, RestRole.Host)]
    public class MediaBaseModelRendererBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void InitializeComponents(IOwsContainer container)
        {
            container.Resolve<IRenderServiceRegistrar>().RegisterRendererFactory(new MediaBaseModelRendererFactory());
        }
    }
}
