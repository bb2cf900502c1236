using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Evvovik.HomeScreen;
using Evvovik.MediaImExport.FileExport;
using Evvovik.MediaImExport.FileImport;
using Evvovik.MediaImExport.Registration;
using Evvovik.MediaStorage;
using Evvovik.MediaStorage.Load;
using Evvovik.MediaStorage.Save;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Device;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using VelnoLin.Business.DeviceManagement;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.ImportExport;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Xunit;

namespace Business.Tests
{
    public class DeviceAndImporterTests
    {
        /// <summary>
        /// The order's media type and the matching sensor share this logical name.
        /// </summary>
        private const string Intraoral = "XRay2D.Intraoral";

        // Created off the test's synchronization context, so UI-thread subscribers run on the publisher's thread.
        private readonly IOwsEventAggregator _eventAggregator = Task.Run(() => (IOwsEventAggregator)new OwsEventAggregator()).Result;

        private static IMediaBaseDescriptorModel Descriptor(string logicalName)
        {
            // The fake descriptor answers only its logical name; that is all device matching reads
            // in these tests.
            return ProxyFake<IMediaBaseDescriptorModel>.Create(("get_LogicalName", args => logicalName));
        }

        private static NetworkDeviceModel Device(string uid, string mediaLogicalName)
        {
            // The uid decides whether a later registration replaces this device.
            return new NetworkDeviceModel(uid, "Sensor " + uid, "Room 1", true, new[] { Descriptor(mediaLogicalName) }, null, null);
        }

        [Fact]
        public void WaitingOrder_CanBeProcessed_OnceADeviceForItsMediaIsRegistered()
        {
            var deviceManager = new DeviceManager(_eventAggregator);
            var order = ProxyFake<IOrderModel>.Create(("get_OrderMediaType", args => Descriptor(Intraoral)));
            var orderViewModel = new OrderViewModel(order, deviceManager, ProxyFake<IOrderManager>.Create(),
                ProxyFake<IMediaDescriptorNameResolver>.Create(), _eventAggregator, ProxyFake<IConfirmMessageController>.Create(),
                () => ProxyFake<IOrderProcessor>.Create(), ProxyFake<ILoggerService>.Create());
            var changed = new List<string>();
            orderViewModel.PropertyChanged += (sender, args) => changed.Add(args.PropertyName);
            var panorama = Device("pan", "XRay2D.Extraoral.Panoramic");
            var sensor = Device("io", Intraoral);

            // This device's media type differs from the order's, so the order still can't be
            // processed.
            deviceManager.RegisterDevice(panorama);
            Assert.False(orderViewModel.CanBeProcessedByADevice);

            deviceManager.RegisterDevice(sensor);

            Assert.True(orderViewModel.CanBeProcessedByADevice);
            // Registering a matching device notifies the change, so bound views update without
            // polling.
            Assert.Contains(nameof(OrderViewModel.CanBeProcessedByADevice), changed);
            // The devices are listed in registration order.
            Assert.Equal(new IDeviceModel[] { panorama, sensor }, deviceManager.ExistingDeviceModels);
        }

        [Fact]
        public void WaitingOrder_ThatTheManagerDoesNotDelete_CanBeDeletedAgain_AndAccepted()
        {
            var deleteCalls = 0;
            var accepted = 0;
            // The manager never deletes the order, so the delete command has to stay executable.
            var orderManager = ProxyFake<IOrderManager>.Create(("TryDeleteOrder", args => { deleteCalls++; return false; }));
            var processor = ProxyFake<IOrderProcessor>.Create(("ProcessOrderSafe", args => accepted++));
            var orderViewModel = new OrderViewModel(ProxyFake<IOrderModel>.Create(), new DeviceManager(_eventAggregator), orderManager,
                ProxyFake<IMediaDescriptorNameResolver>.Create(), _eventAggregator, ProxyFake<IConfirmMessageController>.Create(),
                () => processor, ProxyFake<ILoggerService>.Create());

            orderViewModel.DeleteOrderCommand.Execute(null);

            // After a delete that did not happen, the command can run again.
            Assert.True(orderViewModel.DeleteOrderCommand.CanExecute(null));
            orderViewModel.DeleteOrderCommand.Execute(null);
            Assert.Equal(2, deleteCalls);
            orderViewModel.AcceptOrder();
            Assert.Equal(1, accepted);
        }

        [Fact]
        public void RegisterDevice_SameUidReplacesTheKeptDevice_SameInstanceIsAnnouncedOnce()
        {
            var deviceManager = new DeviceManager(_eventAggregator);
            var registered = new List<IDeviceModel>();
            var unregistered = new List<IDeviceModel>();
            // Handlers run on the publisher's thread, so the lists are filled before
            // RegisterDevice returns.
            _eventAggregator.GetEvent<DeviceRegisteredEvent>().Subscribe(registered.Add, OwsThreadOption.PublisherThread, true);
            _eventAggregator.GetEvent<DeviceUnregisteredEvent>().Subscribe(unregistered.Add, OwsThreadOption.PublisherThread, true);
            var first = Device("io", Intraoral);
            var updated = Device("io", Intraoral);

            deviceManager.RegisterDevice(first);
            // Registering the same instance again announces nothing.
            deviceManager.RegisterDevice(first);
            // A new instance with the same uid replaces the kept one: the old one is unregistered
            // and the new one is registered.
            deviceManager.RegisterDevice(updated);

            Assert.Equal(new IDeviceModel[] { updated }, deviceManager.ExistingDeviceModels);
            Assert.Equal(new IDeviceModel[] { first, updated }, registered);
            Assert.Equal(new IDeviceModel[] { first }, unregistered);
            Assert.Throws<ArgumentNullException>(() => deviceManager.RegisterDevice(null));
        }

        [Fact]
        public void NetworkLookup_StaysOpenUntilTheOutermostContextCloses_AndKeepsTheDevicesListed()
        {
            var deviceManager = new DeviceManager(_eventAggregator);
            // The outer context is opened without using, so the test can dispose it twice.
            var outer = new DeviceManagerContext(deviceManager);
            deviceManager.RegisterDevice(Device("io", Intraoral));

            // Closing a nested context must not end the lookup the outer context keeps open.
            using (new DeviceManagerContext(deviceManager))
            {
            }

            Assert.True(deviceManager.IsLookingForNetworkDevices);
            outer.Dispose();
            // If the second dispose also counted, the next context below would not start the
            // lookup again; its assert shows it has no effect.
            outer.Dispose();
            Assert.False(deviceManager.IsLookingForNetworkDevices);
            // Ending the lookup keeps the registered devices.
            Assert.Single(deviceManager.ExistingDeviceModels);

            using (new DeviceManagerContext(deviceManager))
            {
                Assert.True(deviceManager.IsLookingForNetworkDevices);
            }
        }

        [Fact]
        public void ExportProfiles_FindTheRegisteredBitmapExporter_ByTheExtensionsTheyAskFor()
        {
            IOwsContainer container = new OwsContainer();
            container.Fluent(c => c.RegisterType<BitmapFileExporter>().AddToRoles<IRasterImageFileExporter>().Singleton());
            var locator = new ImporterExporterLocator(container);

            var profiles = new ExportProfilesConfigModel(ProxyFake<IOwsCategorizedConfiguration>.Create(), locator);

            Assert.Equal(new[] { "BMP", "PNG", "JPEG" }, profiles.ExportFormats.Select(format => format.Name));
            // The extension is matched regardless of case here, unlike the loader and saver file
            // types below.
            Assert.IsType<BitmapFileExporter>(locator.GetExporter(".PNG"));
            // An unsupported or null extension gives null rather than throwing.
            Assert.Null(locator.GetExporter(".tif"));
            Assert.Null(locator.GetExporter(null));
        }

        [Fact]
        public void Importers_AreTheRegisteredOnes_InRegistrationOrder()
        {
            IOwsContainer container = new OwsContainer();
            var dicom = new NamedImporter(".dcm");
            var bitmap = new NamedImporter(".bmp");
            container.Fluent(c => c.RegisterSingletonInstance(dicom).AddToRoles<IMediaFileImporter>());
            container.Fluent(c => c.RegisterSingletonInstance(bitmap).AddToRoles<IMediaFileImporter>());

            Assert.Equal(new IMediaFileImporter[] { dicom, bitmap }, new ImporterExporterLocator(container).Importers);
        }

        [Fact]
        public void MediaImExportConfiguration_RegistersTheImporters_SpecificFirst_AndAPngReachesTheBitmapImporter()
        {
            IOwsContainer container = new OwsContainer();
            // The importers' dependencies are registered as fakes so the configuration can resolve
            // them.
            container.RegisterSingletonInstance(ProxyFake<ILoggerService>.Create());
            container.RegisterSingletonInstance(ProxyFake<IMediaBaseDescriptorManager>.Create());
            new MediaImExportBootstrapperConfiguration().ConfigureContainer(container);
            var locator = new ImporterExporterLocator(container);

            var importers = locator.Importers.ToList();

            // The DICOM importers come first, and the bitmap importer comes before the TIFF and
            // STL importers.
            Assert.Equal(new[]
            {
                typeof(DicomDirFileImporter), typeof(DicomSidexis4MultiFrameFileImporter), typeof(DicomThirdPartyMultiFrameFileImporter),
                typeof(DicomSingleFrameFileImporter), typeof(BitmapFileImporter), typeof(EvvovikTiffFileImporter), typeof(StlToCadCamCaseImporter)
            }, importers.Select(importer => importer.GetType()));
            // The last importer is the same singleton as the one resolved by its own role.
            Assert.Same(container.Resolve<IStlToCadCamCaseImporter>(), importers.Last());
            Assert.IsType<BitmapFileExporter>(locator.GetExporter(".png"));

            var png = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            // The image gets a set pixel, so the file is a real PNG and not an empty one.
            using (var image = new System.Drawing.Bitmap(4, 3))
            {
                image.SetPixel(1, 1, System.Drawing.Color.OrangeRed);
                image.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            }

            try
            {
                // As the import workers ask: each importer in turn until one gives a source (one that throws
                // counts as one that doesn't). The importers before the bitmap importer leave the PNG alone, so
                // it reaches the bitmap importer, which lists it. (Its reading goes through WPF pixel formats,
                // which don't run under Mono, so that last step is not run here.)
                var provider = new FileStreamProvider(png);
                // If no bitmap importer were registered this would be -1; Take would then give
                // nothing and the indexing below would throw.
                var bitmapImporterIndex = importers.FindIndex(importer => importer is BitmapFileImporter);
                foreach (var importer in importers.Take(bitmapImporterIndex))
                {
                    IMediaInfoSource source = null;
                    try
                    {
                        source = importer.TryGatherMedia(provider);
                    }
                    catch (Exception)
                    {
                    }

                    Assert.Null(source);
                }

                Assert.Contains(".png", importers[bitmapImporterIndex].GetSupportedFileExtensions());
            }
            finally
            {
                // The temporary file is removed even when an assert fails.
                File.Delete(png);
            }
        }

        [Fact]
        public void LoaderSaverLocator_FindsTheRegisteredLoadersAndSavers_ByTheModelsFileTypes()
        {
            // As the media storage configuration registers them; that configuration itself can't be run under Mono,
            // since its OBJ loader holds a WPF Matrix3D, so the loaders and savers without WPF types stand in for it.
            IOwsContainer container = new OwsContainer();
            // Only dependencies are faked; the loaders, savers and gateways below are real.
            container.RegisterSingletonInstance(ProxyFake<VelnoLin.Business.Model.Contracts.ExternalMetadata.INamespaceRepository>.Create());
            container.RegisterSingletonInstance(ProxyFake<VelnoLin.Business.MediaManagement.Contracts.Filters.IFilterLocator>.Create());
            container.RegisterSingletonInstance(ProxyFake<VelnoLin.Business.MediaManagement.Contracts.IVolumeService>.Create());
            container.RegisterSingletonInstance(ProxyFake<IOwsCategorizedConfiguration>.Create());
            container.RegisterSingletonInstance(ProxyFake<VelnoLin.Business.FindingManagement.Contracts.IFindingManager>.Create());
            container.RegisterSingletonInstance(ProxyFake<ILoggerService>.Create());
            container.Fluent(config =>
            {
                config.RegisterType<LoaderSaverLocator>().SetRole<ILoaderSaverLocator>().Singleton();
                config.RegisterType<AcquisitionInfoPatchGateway>().SetRole<VelnoLin.Business.MediaManagement.Contracts.Acquisition.IAcquisitionInfoPatchGateway>().Singleton();
                // The gateway is registered as itself and as its interface.
                config.RegisterType<AcquisitionInfoGateway>().SetRole<AcquisitionInfoGateway>()
                    .SetRole<VelnoLin.Business.MediaManagement.Contracts.Acquisition.IAcquisitionInfoGateway>().Singleton();
                config.RegisterType<DicomMultiFrameLoader>().AddToRoles<IVolumeLoader>().Singleton();
                config.RegisterType<DicomMultiFrameSaver>().AddToRoles<IVolumeSaver>().Singleton();
                config.RegisterType<DicomSingleFrameLoader>().AddToRoles<IMediaBaseModelLoader>().Singleton();
                config.RegisterType<EvvovikTiffLoader>().AddToRoles<IMediaBaseModelLoader>().Singleton();
                config.RegisterType<DicomSingleFrameSaver>().AddToRoles<IMediaBaseModelSaver>().Singleton();
            });

            var locator = container.Resolve<ILoaderSaverLocator>();

            // The default file types of the raster image and volume models.
            Assert.IsType<DicomSingleFrameLoader>(locator.GetLoader("DICOM.SingleFrame"));
            Assert.IsType<DicomSingleFrameSaver>(locator.GetSaver("DICOM.SingleFrame"));
            Assert.IsType<DicomMultiFrameLoader>(locator.GetVolumeLoader("DICOM.MultiFrame"));
            Assert.IsType<DicomMultiFrameSaver>(locator.GetVolumeSaver("DICOM.MultiFrame"));
            // The stored EVVOVIK TIFF is read only; the file type is compared exactly.
            Assert.IsType<EvvovikTiffLoader>(locator.GetLoader("XG.RasterImage"));
            Assert.Null(locator.GetSaver("XG.RasterImage"));
            Assert.Null(locator.GetLoader("dicom.singleframe"));
        }

        private sealed class NamedImporter : IMediaFileImporter
        {
            private readonly string _extension;

            public NamedImporter(string extension)
            {
                _extension = extension;
            }

            public bool CanFilesBeDirectoryMonitored => true;

            public List<string> GetSupportedFileExtensions() => new List<string> { _extension };

            /// <summary>
            /// This importer never gives a source; only its identity and order matter.
            /// </summary>
            public IMediaInfoSource TryGatherMedia(IStreamProvider streamProvider) => null;
        }
    }
}
