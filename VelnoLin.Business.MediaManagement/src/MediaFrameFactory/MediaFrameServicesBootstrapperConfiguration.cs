using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering;
using VelnoLin.Business.MediaManagement.MediaFrame;
using VelnoLin.Business.MediaManagement.Rendering;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.Extensions.Rendering.Contracts;

namespace VelnoLin.Business.MediaManagement.Registration
{
    /// <summary>
    /// Registers the media frame services of the business layer: the platform frame factory (over
    /// the container, which builds the frames), the spline computation of panorama curves, and one
    /// render service that is also the registrar the modules add their renderer factories through.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client, RestRole.Host, RestRole.Service, RestRole.PreviewImageGen)]
    public class MediaFrameServicesBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config.Register<IMediaFrameFactory>(() => new MediaFrameFactory(container)).Singleton();
                config.RegisterType<SplineComputationFactory>().SetRole<ISplineComputationFactory>().Singleton();
                config.RegisterType<MediaFrameRasterImageModel>().SetRole<IMediaFrameRasterImageModel>().PerRequest();
                config.RegisterType<RenderService>()
                    .SetRole<IRenderService>()
                    .SetRole<IMediaFrameModelRenderService>()
                    .SetRole<IRenderServiceRegistrar>()
                    .Singleton();
            });
        }
    }
}
