using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Rendering;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Rendering.Contracts;

namespace VelnoLin.Business.MediaManagement.Renderers
{
    /// <summary>
    /// Adds the renderers of media and frames (<see cref="MediaBaseModelRendererFactory"/>,
    /// <see cref="MediaFrameModelRendererFactory"/>) to the render service once the components
    /// exist, before the modules add their own factories.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client, RestRole.Host)]
    public class MediaBaseModelRendererBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void InitializeComponents(IOwsContainer container)
        {
            var registrar = container.Resolve<IRenderServiceRegistrar>();
            registrar.RegisterRendererFactory(new MediaBaseModelRendererFactory());
            registrar.RegisterRendererFactory(new MediaFrameModelRendererFactory(new OwsRasterImageSoftwareRenderer(container.Resolve<IFilterLocator>())));
        }
    }
}
