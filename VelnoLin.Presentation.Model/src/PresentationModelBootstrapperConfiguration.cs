using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Business.MediaManagement.MediaFrame;
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.MediaFrame;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Presentation.Model
{
    /// <summary>
    /// Registers what the media frame view models of this assembly are made with: each view model
    /// gets its own volume (and mesh) adapter. The view model factory (one per holder) finds the view
    /// model of a frame under the full name of the frame's class.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Shell)]
    public class PresentationModelBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Register<IVolumeModelAdapter, VolumeModelAdapter>();
            container.Register<IMeshModelAdapter, MeshModelAdapter>();

            container.Register<IMediaFrameViewModelFactory, MediaFrameViewModelFactory>();
            container.Register<IMediaFrameVolThickSliceViewModel, MediaFrameVolThickSliceViewModel>();
            container.Register<IMediaFrameViewModelVolSliceProjection, MediaFrameVolSliceViewModel>();
            container.Register<IMediaFrameVolPanoramaViewModel, MediaFrameVolPanoramaViewModel>();
            container.Register<IMediaFrameVol3DViewModel, MediaFrameVol3DViewModel>();
            container.Register<IMediaFrameViewModel, MediaFrameVolSliceViewModel>(typeof(MediaFrameVolSliceModel).FullName);
            container.Register<IMediaFrameViewModel, MediaFrameVolSliceViewModel>(typeof(MediaFrameVolSliceCurvedModel).FullName);
            container.Register<IMediaFrameViewModel, MediaFrameVolThickSliceViewModel>(typeof(MediaFrameVolThickSliceModel).FullName);
            container.Register<IMediaFrameViewModel, MediaFrameVolPanoramaViewModel>(typeof(MediaFrameVolPanoramaModel).FullName);
            container.Register<IMediaFrameViewModel, MediaFrameVol3DViewModel>(typeof(MediaFrameVol3DModel).FullName);
        }
    }
}
