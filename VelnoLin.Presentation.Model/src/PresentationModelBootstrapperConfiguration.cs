using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using VelnoLin.Presentation.Model.MediaFrame;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Presentation.Model
{
    /// <summary>
    /// Registers what the media frame view models of this assembly are made with: each view model
    /// gets its own volume (and mesh) adapter.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Shell)]
    public class PresentationModelBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Register<IVolumeModelAdapter, VolumeModelAdapter>();
            container.Register<IMeshModelAdapter, MeshModelAdapter>();
        }
    }
}
