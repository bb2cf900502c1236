using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.DeviceManagement.Registration;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.MediaManagement.MediaModels;
using VelnoLin.Business.MediaManagement.Registration;
using VelnoLin.Business.MediaManagement.Renderers;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.Model.ExternalMetaData.Namespace;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.ChunkManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.Types;
using XRayDeviceStandIn;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// What the media models store through the start's configurations (media factory, metadata namespaces, device
    /// manager) over a station store kept in memory: a volume's edits, an acquisition with the X-ray stand-in as its
    /// module registers it, and a frame over a stored image rendered through the start's render service. The media
    /// models carry WPF types, so these run where WPF is installed.
    /// </summary>
    public class StoredMediaTests
    {
        /// <summary>
        /// Stores kept in memory and filled through the fakes below; xUnit makes a new instance for
        /// each test, so every test starts with both empty. Chunks are keyed by the virtual path
        /// "Media/" + record Guid.
        /// </summary>
        private readonly Dictionary<string, byte[]> _chunks = new Dictionary<string, byte[]>();
        /// <summary>
        /// Keyed by record Guid; saving a record with a Guid already stored replaces it, so an
        /// update never adds a second record.
        /// </summary>
        private readonly Dictionary<Guid, MediaBaseDto> _records = new Dictionary<Guid, MediaBaseDto>();

        [WpfFact]
        public void VolumeEdits_SavedByUpdate_AreReadBackByTheReopenedVolume()
        {
            var factory = StartContainer().Resolve<IMediaFactory>();
            var volume = factory.CreateMediaModel<IVolumeModel>("Volume3D");
            var curve = new PanoramaRegion(new Vector3D(0, 0, 1), 12, 40,
                new OwsSpline(new[] { new Point3D(-30, 10, 0), new Point3D(0, 40, 0), new Point3D(30, 10, 0) }, 15, new Vector(2, 3)), 5);
            volume.PanoramaCurve = curve;
            volume.PatientPoseRelativeToDevice = new Pose3D(1, 2, 3, 4, 5, 6);
            volume.EffectiveGrayscaleAdjustment = new GrayscaleAdjustment(0.4, 0.5, 20);
            // The edits reach the records only here; the reopened model below reads nothing but
            // what this call stored.
            volume.Update();

            // A second model from the same factory, given the first one's Guid, so every value
            // asserted below comes from the stored record and not from the first model's fields.
            var reopened = (VolumeModel)factory.CreateMediaModel<IVolumeModel>("Volume3D");
            reopened.Guid = volume.Guid;
            // Reads the record by Guid; an unknown Guid would throw KeyNotFoundException from the
            // fake's dictionary.
            reopened.RefreshMediaBaseMetadata();

            var read = reopened.PanoramaCurve;
            Assert.Equal(curve.Spline.ControlPoints, read.Spline.ControlPoints);
            // Thickness 12, height 40, spline rotation 15 and ROI offset 5, as built above.
            Assert.Equal(new[] { 12d, 40, 15, 5 }, new[] { read.Thickness, read.Height, read.Spline.RotationZ, read.SplineRoiOffset });
            Assert.Equal(new Vector(2, 3), read.Spline.TranslationXY);
            Assert.Equal(new Pose3D(1, 2, 3, 4, 5, 6), reopened.PatientPoseRelativeToDevice);
            Assert.Equal(new GrayscaleAdjustment(0.4, 0.5, 20), reopened.EffectiveGrayscaleAdjustment);
        }

        [WpfFact]
        public void XRayStandIn_ListedByTheDeviceManager_StoresItsImageForThePatient()
        {
            var container = StartContainer();
            new XRayDeviceStandInModule().OnInitialization(container);
            var device = container.Resolve<IDeviceManager>().ExistingDeviceModels.OfType<IDeviceModelEx>().Single(model => model.IsXRayDevice);
            // The order asks for "XRay2D", the name the third test gives the factory for a raster
            // image.
            var descriptor = ProxyFake<IMediaBaseDescriptorModel>.Create(("get_LogicalName", _ => "XRay2D"));
            var order = ProxyFake<IOrderModel>.Create(("get_OrderMediaType", _ => descriptor));
            var acquired = new TaskCompletionSource<IList<Tuple<IMediaBaseModel, Guid>>>();

            // Both callbacks finish the task source. A cancelled scan faults it, so Wait throws
            // AggregateException instead of returning false; false means only the 30-second
            // timeout.
            device.DoScanWithCallbacks(order, ProxyFake<IPatientModel>.Create(("get_Key", _ => 7)), (media, workspace) => acquired.SetResult(media),
                cancelled => acquired.SetException(new InvalidOperationException("The acquisition was cancelled.")), false);

            Assert.True(acquired.Task.Wait(TimeSpan.FromSeconds(30)));
            var image = Assert.IsAssignableFrom<IRasterImageModel>(Assert.Single(acquired.Task.Result).Item1);
            // Patient key 7, taken from the fake patient handed to the scan.
            Assert.Equal(7, _records[image.Guid].PatientKey);
            // The record's file path must be a key under which the chunk fake stored bytes.
            Assert.True(_chunks.ContainsKey(_records[image.Guid].FilePath));
        }

        [WpfFact]
        public void RasterImageFrame_RenderedThroughTheRenderService_FillsTheAskedSizeAtTheImagesResolution()
        {
            var container = StartContainer();
            // The frame services get a filter locator fake with no set answers.
            container.RegisterSingletonInstance(ProxyFake<IFilterLocator>.Create());
            new MediaFrameServicesBootstrapperConfiguration().ConfigureContainer(container);
            new MediaBaseModelRendererBootstrapperConfiguration().InitializeComponents(container);
            var image = container.Resolve<IMediaFactory>().CreateMediaModel<IRasterImageModel>("XRay2D");
            // 200 x 100 bytes: Gray8 takes one byte per pixel, and each pixel is 0.1 mm in both
            // directions.
            image.Import(new byte[200 * 100], new RasterImageHeader(200, 100, PixelFormats.Gray8, 0.1, 0.1), null);
            image.RootNode.SetPatient(ProxyFake<IPatientModel>.Create(("get_Key", _ => 7)));
            // Stores the image with patient 7 before a frame is made over it.
            image.RootNode.SaveTree();
            var frame = (IMediaFrameRasterImageModel)container.Resolve<IMediaFrameFactory>().CreateNewAndSetMedia(image, VolumeProjectionType.Planar);
            frame.RotateMediaFrameByAngle(90);

            using (var renderer = container.Resolve<IRenderService>().TryGetRenderer(frame))
            {
                // The turned image (100 x 200 pixels of 0.1 mm) fills 50 x 100 pixels of 0.2 mm: 127 dots per inch.
                var bitmap = renderer.Render(new Size(50, 100), VisualScaling.None, null, out var resolution);
                Assert.Equal(new[] { 50, 100 }, new[] { bitmap.PixelWidth, bitmap.PixelHeight });
                // 25.4 mm per inch over 0.2 mm per pixel is 127, compared to six decimal places.
                Assert.Equal(127, resolution, 6);
            }
        }

        /// <summary>The start's configurations of the metadata namespaces, media models and device manager, over fakes of the station's store.</summary>
        private OwsContainer StartContainer()
        {
            var container = new OwsContainer();
            container.RegisterSingletonInstance<IOwsEventAggregator>(new OwsEventAggregator());
            // Save copies the whole stream into the dictionary and replaces any earlier bytes at
            // that path. Load on an unknown path throws KeyNotFoundException.
            container.RegisterSingletonInstance(ProxyFake<IChunkService>.Create(
                ("GetVirtualPath", a => "Media/" + ((MediaBaseDto)a[0]).Guid),
                ("Save", a => _chunks[(string)a[0]] = ReadAll((Stream)a[1])),
                ("Exists", a => _chunks.ContainsKey((string)a[0])),
                ("Load", a => new MemoryStream(_chunks[(string)a[0]]))));
            // Every saved record passes through WithKey, so each has a key above zero.
            container.RegisterSingletonInstance(ProxyFake<IMediaBaseDataService>.Create(
                ("Save", a => _records[((MediaBaseDto)a[0]).Guid] = WithKey((MediaBaseDto)a[0])),
                ("GetByGuid", a => _records[(Guid)a[0]])));
            // Every saver writes the single byte 1, so stored chunks show only that media was
            // saved, not its content.
            var saver = ProxyFake<IMediaBaseModelSaver>.Create(("Save", _ => new MemoryStream(new byte[] { 1 })));
            container.RegisterSingletonInstance(ProxyFake<ILoaderSaverLocator>.Create(("GetSaver", _ => saver)));
            // Each call hands out a new logger fake.
            container.RegisterSingletonInstance(ProxyFake<ILoggerService>.Create(("GetLogger", _ => ProxyFake<ILogger>.Create())));
            container.RegisterSingletonInstance(ProxyFake<ILocker>.Create());
            container.RegisterSingletonInstance(ProxyFake<IOrderManager>.Create());
            container.RegisterSingletonInstance(ProxyFake<IRenderService>.Create());
            container.RegisterSingletonInstance(ProxyFake<IFindingDataService>.Create());
            container.RegisterSingletonInstance(ProxyFake<IMediaBaseDescriptorManager>.Create());
            new NamespaceRepositoryBootstrapperConfiguration().ConfigureContainer(container);
            new MediaModelsBootstrapperConfiguration().ConfigureContainer(container);
            new DeviceManagementBootstrapperConfiguration().ConfigureContainer(container);
            return container;
        }

        private MediaBaseDto WithKey(MediaBaseDto record)
        {
            // A record keeps a key it already has. A new one gets the count before it is added
            // plus one: the first record 1, the second 2. Because the key is written into the
            // record, saving it again keeps it.
            record.Key = record.Key > 0 ? record.Key : _records.Count + 1;
            return record;
        }

        private static byte[] ReadAll(Stream stream)
        {
            // Copies from the stream's current position to its end.
            var memory = new MemoryStream();
            stream.CopyTo(memory);
            return memory.ToArray();
        }
    }
}
