using System.Windows.Media;
using Evvovik.MediaStorage.Registration;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Media.Contracts;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// A 2D image stored as the raster image model stores it (its default file type, DICOM.SingleFrame) through the
    /// media storage configuration's saver and loader. The image header carries a WPF pixel format, so this runs
    /// where WPF is installed; the model is a stand-in, since the raster image model itself needs WPF as well.
    /// </summary>
    public class RasterImageStorageTests
    {
        [WpfFact]
        public void RasterImage_SavedByTheRegisteredDicomSaver_IsReadBackByTheRegisteredLoader()
        {
            // Each service is registered as a fake in which only the named members return set
            // values. The media storage registrations are added on top of them.
            var container = new OwsContainer();
            container.RegisterSingletonInstance(ProxyFake<INamespaceRepository>.Create(("GetNamespaceFor", _ => ProxyFake<INamespace>.Create())));
            container.RegisterSingletonInstance(ProxyFake<IFilterLocator>.Create());
            container.RegisterSingletonInstance(ProxyFake<IVolumeService>.Create());
            container.RegisterSingletonInstance(ProxyFake<IOwsCategorizedConfiguration>.Create(("LoadGlobalConfigurationFor", _ => new SiteConfigurationModel { Name = "Site" })));
            container.RegisterSingletonInstance(ProxyFake<IFindingManager>.Create());
            container.RegisterSingletonInstance(ProxyFake<ILoggerService>.Create());
            new MediaStorageBootstrapperConfiguration().ConfigureContainer(container);
            var locator = container.Resolve<ILoaderSaverLocator>();

            // Six bytes for a 3 by 2 Gray8 image, at one byte per pixel.
            var pixels = new byte[] { 1, 2, 3, 4, 5, 6 };
            var image = new OwsRasterImage(new RasterImageHeader(3, 2, PixelFormats.Gray8, 0.1, 0.2), pixels);
            var acquisitionInfo = ProxyFake<IAcquisitionInfo>.Create(("get_General", _ => new GeneralAcquisitionInfo()));
            var source = ProxyFake<IRasterImageSource>.Create(("get_RasterImage", _ => image));
            var saved = ProxyFake<IRasterImageModel>.Create(
                ("get_MediaDescriptor", _ => ProxyFake<IMediaBaseDescriptorModel>.Create(("get_ClassicTakeType", a => "XP"))),
                ("get_RootNode", _ => ProxyFake<IMediaBaseModelRoot>.Create()),
                ("get_AcquisitionInfo", _ => acquisitionInfo),
                ("GetDefaultSourceInstance", _ => source));
            // The loader passes the read image to Load. Its arguments are captured: pixel data
            // first, header second.
            object[] loaded = null;
            var reopened = ProxyFake<IRasterImageModel>.Create(("Load", args => loaded = args));

            // The saver's stream is read by the loader for the same file type before it is
            // disposed.
            using (var stream = locator.GetSaver("DICOM.SingleFrame").Save(saved))
            {
                locator.GetLoader("DICOM.SingleFrame").Load(stream, reopened, false);
            }

            // Width, height, format, Y pixel size and pixels must all survive the round trip.
            var header = (RasterImageHeader)loaded[1];
            Assert.Equal(new[] { 3, 2 }, new[] { header.PixelWidth, header.PixelHeight });
            Assert.Equal(PixelFormats.Gray8, header.Format);
            Assert.Equal(0.2, header.PhysicalPixelSizeY);
            Assert.Equal(pixels, (byte[])loaded[0]);
        }
    }
}
