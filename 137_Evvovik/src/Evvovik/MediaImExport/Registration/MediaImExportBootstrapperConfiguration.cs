using Evvovik.Business.Import;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.Model.MediaBaseDescriptor;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.MediaImExport.FileExport;
using Evvovik.MediaImExport.FileImport;
using Evvovik.MediaImExport.FileImport.DicomDir;
using Evvovik.MediaImExport.FileImport.Directory;

namespace Evvovik.MediaImExport.Registration
{
    /// <summary>
    /// Registers the file importers and the bitmap exporter of this assembly, so the importer/exporter
    /// locator finds them: the importers under the role <see cref="IMediaFileImporter"/>, the exporter under
    /// <see cref="IRasterImageFileExporter"/>. The DICOMDIR importer gets the directory importers (the
    /// single-frame DICOM importer and the volume importer) and the third-party volume importer. The model
    /// factories and safe importers of the archive import are registered under their interfaces.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client, RestRole.Host)]
    public class MediaImExportBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config.RegisterType<ThirdPartyImporter>().SetRole<IThirdPartyImporter>().Singleton();
                config.RegisterType<EvvovikVolumeFileImport>().AddToRoles<IMediaDirectoryFileImporter>().Singleton();

                // The import tries the importers in this order and the first that takes a file handles it:
                // - DICOMDIR first: it takes only a DICOMDIR index file, which is itself a DICOM file.
                // - Multi-frame DICOM before single-frame DICOM: the single-frame importer leaves files of
                //   more than one frame alone, but claims (as a failed entry) any supported single frame
                //   it can't read, so nothing that another importer could take may reach it first.
                //   Of the multi-frame importers, the own-maker one (manufacturer EVVOVIK, volume header)
                //   comes before the generic third-party one, which reads any enhanced multi-frame .dcm.
                // - Bitmap before EVVOVIK TIFF: the TIFF importer takes any TIFF, while the bitmap importer
                //   turns down the maker's own TIFFs (private tag or supplemental block) and leaves them
                //   to the TIFF importer; the other way round plain TIFFs never reached the bitmap importer.
                // - STL last: it goes by the file name only (an existing *.stl file).
                config.RegisterType<DicomDirFileImporter>().AddToRoles<IMediaFileImporter>().Singleton();
                config.RegisterType<DicomSidexis4MultiFrameFileImporter>().AddToRoles<IMediaFileImporter>().Singleton();
                config.RegisterType<DicomThirdPartyMultiFrameFileImporter>().AddToRoles<IMediaFileImporter>().Singleton();
                config.RegisterType<DicomSingleFrameFileImporter>()
                    .AddToRoles<IMediaFileImporter>()
                    .AddToRoles<IMediaDirectoryFileImporter>()
                    .Singleton();
                config.RegisterType<BitmapFileImporter>().AddToRoles<IMediaFileImporter>().Singleton();
                config.RegisterType<EvvovikTiffFileImporter>().AddToRoles<IMediaFileImporter>().Singleton();
                // One instance: it keeps the CAD/CAM settings the import wizard sets for the files it imports.
                config.RegisterType<StlToCadCamCaseImporter>()
                    .SetRole<IStlToCadCamCaseImporter>()
                    .AddToRoles<IMediaFileImporter>()
                    .Singleton();

                config.RegisterType<BitmapFileExporter>().AddToRoles<IRasterImageFileExporter>().Singleton();

                // What the import of archives builds its models with and stores them through.
                config.RegisterType<ModelImportFactories>().SetRole<ModelImportFactories>().SetRole<IModelImportFactories>().Singleton();
                config.RegisterType<SafeModelImporters>().SetRole<ISafeModelImporters>().Singleton();
                config.RegisterType<MediaStorageInfoFactory>().SetRole<IMediaStorageInfoFactory>().Singleton();
            });
        }
    }
}
