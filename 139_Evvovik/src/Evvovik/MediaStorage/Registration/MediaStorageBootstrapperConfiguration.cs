using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.MediaStorage.Load;
using Evvovik.MediaStorage.MediaService;
using Evvovik.MediaStorage.Save;

namespace Evvovik.MediaStorage.Registration
{
    /// <summary>
    /// Registers the loader/saver locator and the loaders and savers of this assembly, so the media models
    /// load and save their data: each loader/saver under the role of its contract (the locator resolves all
    /// of a role and picks the one whose file type matches). The acquisition info gateways are registered
    /// too, since the DICOM loaders and savers take them, and the volume service that the volume loaders and saver
    /// read and write the volumes' files through. The server runs it too, for its media eraser's rescue export.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client, RestRole.Host, RestRole.PreviewImageGen, RestRole.Service)]
    public class MediaStorageBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config.RegisterType<LoaderSaverLocator>().SetRole<ILoaderSaverLocator>().Singleton();

                config.RegisterType<AcquisitionInfoPatchGateway>().SetRole<IAcquisitionInfoPatchGateway>().Singleton();
                // The multi-frame loader and saver take the class itself, the single-frame loader the interface.
                config.RegisterType<AcquisitionInfoGateway>()
                    .SetRole<AcquisitionInfoGateway>()
                    .SetRole<IAcquisitionInfoGateway>()
                    .Singleton();

                config.RegisterType<VolumeServiceFacade>().SetRole<IVolumeService>().Singleton();
                config.RegisterType<EvvovikVolumeLoader>().AddToRoles<IVolumeLoader>().Singleton();
                config.RegisterType<DicomMultiFrameLoader>().AddToRoles<IVolumeLoader>().Singleton();
                config.RegisterType<DicomMultiFrameSaver>().AddToRoles<IVolumeSaver>().Singleton();

                config.RegisterType<DicomSingleFrameLoader>().AddToRoles<IMediaBaseModelLoader>().Singleton();
                config.RegisterType<EvvovikTiffLoader>().AddToRoles<IMediaBaseModelLoader>().Singleton();
                config.RegisterType<BitmapLoader>().AddToRoles<IMediaBaseModelLoader>().Singleton();
                config.RegisterType<ObjLoader>().AddToRoles<IMediaBaseModelLoader>().Singleton();

                config.RegisterType<DicomSingleFrameSaver>().AddToRoles<IMediaBaseModelSaver>().Singleton();
                config.RegisterType<BitmapSaver>().AddToRoles<IMediaBaseModelSaver>().Singleton();
                config.RegisterType<ObjSaver>().AddToRoles<IMediaBaseModelSaver>().Singleton();
            });
        }
    }
}
