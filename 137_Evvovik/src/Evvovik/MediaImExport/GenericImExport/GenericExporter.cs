/*
 * Gathers everything needed to export one patient's media as a single XML document plus a set of
 * named binary blobs. CollectGenericImExportData expands the given root models into all their
 * children and follows each order to its parent order to pull in additional scans. It then
 * collects the findings, orders, descriptors and users tied to that media, maps them through
 * ExportMappings into a GenericImExportData, and serializes it to a UTF-8 XML string without a
 * BOM. BuildFileContents loads descriptor icons, metadata chunks, extension media files and
 * previews, and unfiltered pixel data into a dictionary under prefixed keys, reporting progress
 * through a sequence created for that call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.ChunkManagement.Contracts;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.IO;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using Evvovik.MediaImExport.GenericImExport;

namespace Evvovik.MediaImExport.GenericImExport
{
    public partial class GenericExporter : IGenericExporter
    {
        /// <summary>
        /// A factory rather than a single instance, so each BuildFileContents call creates its own
        /// progress sequence and disposes it when the call ends.
        /// </summary>
        private readonly Func<IProgressSequence> _progessSequenceFactory;
        private readonly IExternalMetadataRepository _externalMetadataRepository;
        private readonly IChunkService _chunkService;
        private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;
        private readonly IFindingManager _findingManager;
        private readonly IUserManager _userManager;
        private readonly IOrderManager _orderManager;
        private readonly IMediaManager _mediaManager;
        private readonly IViewsetRepository _viewsetRepository;
        private readonly IExportDecisionProvider _exportDecisionProvider;
        private readonly IAcquisitionInfoPatchGateway _acquisitionInfoPatchGateway;

        /// <summary>
        /// Stores each dependency as given; nothing is checked, so a null only surfaces when the
        /// step that uses it runs.
        /// </summary>
        public GenericExporter(Func<IProgressSequence> progessSequenceFactory, IExternalMetadataRepository externalMetadataRepository, IChunkService chunkService, IMediaBaseDescriptorManager mediaBaseDescriptorManager, IFindingManager findingManager, IUserManager userManager, IOrderManager orderManager, IMediaManager mediaManager, IViewsetRepository viewsetRepository, IExportDecisionProvider exportDecisionProvider, IAcquisitionInfoPatchGateway acquisitionInfoPatchGateway)
        {
            _progessSequenceFactory = progessSequenceFactory;
            _externalMetadataRepository = externalMetadataRepository;
            _chunkService = chunkService;
            _mediaBaseDescriptorManager = mediaBaseDescriptorManager;
            _findingManager = findingManager;
            _userManager = userManager;
            _orderManager = orderManager;
            _mediaManager = mediaManager;
            _viewsetRepository = viewsetRepository;
            _exportDecisionProvider = exportDecisionProvider;
            _acquisitionInfoPatchGateway = acquisitionInfoPatchGateway;
        }

        /// <summary>
        /// Returns the serialized XML together with the file dictionary; all roots must belong to
        /// the same patient.
        /// </summary>
        public GenericImExportDto CollectGenericImExportData(IMediaBaseModelRoot[] rootMediaBaseModels)
        {
            // Groups patients by Guid, so roots for patients A, A, B give two groups and the call
            // throws; an empty array gives zero groups and is accepted.
            if (rootMediaBaseModels.Select(m => m.Patient).GroupBy(p => p.Guid).ToArray().Length > 1)
            {
                throw new ArgumentException("Only media of a single patient allowed");
            }

            var mediaBaseModels = CollectMediaBaseModels(rootMediaBaseModels);
            var directOrders = CollectRelevantOrders(mediaBaseModels);
            // The additional scans are reached through the parent of each direct order, not
            // through the expanded root models, so they are added to the media list separately.
            var additionalFmxScans = CollectFmxScans(directOrders.Values).ToArray();
            var extensionMediaModels = CollectExtensionMediaModels(mediaBaseModels.Concat(additionalFmxScans).ToArray());

            var mediaModels = mediaBaseModels.Concat(additionalFmxScans).ToArray();
            var findingModels = CollectRelevantFindings(mediaModels);
            // Orders of the additional scans are appended as key/value pairs; the two sequences
            // are concatenated, not merged into one dictionary.
            var orders = directOrders.Concat(CollectRelevantOrders(additionalFmxScans)).ToArray();
            var orderValues = orders.Select(kvp => kvp.Value).ToList();
            var descriptors = CollectDescriptors(mediaModels, orderValues);
            var users = CollectRelevantUsers(findingModels, orderValues);

            // The filtered-view check runs first, and the imported-patch lookup is tried only when
            // it returns null; images that yield neither are dropped.
            var unfilteredBaseImages = mediaModels.OfType<IRasterImageModelInternal>()
                .Select(image => TryGetUnfilteredImages(image) ?? TryGetUnfilteredImportedImages(image))
                .Where(it => it.HasValue)
                .Select(it => it.Value)
                .ToList();

            // AcquisitionInfoPatches gets one entry for every raster image, including images whose
            // header cannot be resolved.
            var genData = new GenericImExportData
            {
                MediaBaseModels = mediaModels.Select(ExportMappings.ToGenx).ToList(),
                MediaDescriptors = descriptors.Select(ExportMappings.ToGenx).ToList(),
                ExtensionMediaBaseModels = extensionMediaModels.Select(ExportMappings.ToGenx).ToList(),
                Findings = findingModels.Select(ExportMappings.ToGenx).ToList(),
                Users = users.Select(ExportMappings.ToGenx).ToList(),
                Orders = orders.Select(ExportMappings.ToGenx).ToList(),
                Viewsets = TryGetViewsets(additionalFmxScans),
                AcquisitionInfoPatches =
                    mediaModels.OfType<IRasterImageModel>().Select(BuildAcquisitionInfoPatches).ToList(),
            };

            var targetGuids = mediaModels.Select(model => model.Guid).ToArray();

            // Lists the stored metadata paths for every exported media Guid and keeps those that
            // pass IsRelevantPath; they become the CHUNK_ entries.
            var miscelaneousAcquisitionInfoPaths = _externalMetadataRepository.FindAllPathsForTargets(targetGuids)
                .Where(IsRelevantPath)
                .ToList();

            // Serialization runs before any file content is loaded, so a serialization failure is
            // raised before a chunk is read.
            var genxData = Serialize(genData);

            var files = BuildFileContents(descriptors, miscelaneousAcquisitionInfoPaths, extensionMediaModels,
                unfilteredBaseImages);

            return new(genxData, files);
        }

        /// <summary>
        /// Each root contributes itself and all of its children; Distinct removes models reached
        /// from more than one root, using the models' own equality.
        /// </summary>
        private static IReadOnlyCollection<IMediaBaseModel> CollectMediaBaseModels(
            IEnumerable<IMediaBaseModelRoot> rootMediaBaseModels)
        {
            return rootMediaBaseModels
                .SelectMany(mediaBaseModelRoot => mediaBaseModelRoot.GetSelfAndAllChildrenModels())
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Takes the descriptors of the media and the media types of the orders; Distinct keeps a
        /// descriptor shared by both sources only once.
        /// </summary>
        private static IReadOnlyCollection<IMediaBaseDescriptorModel> CollectDescriptors(
            IEnumerable<IMediaBaseModel> mediaBaseModels, IReadOnlyCollection<IOrderModel> orderModels)
        {
            return mediaBaseModels.Select(mediaBaseModel => mediaBaseModel.MediaDescriptor)
                .Concat(orderModels.Select(orderModel => orderModel.OrderMediaType))
                .Distinct()
                .ToList();
        }

        private static IReadOnlyCollection<IExtensionMediaModel> CollectExtensionMediaModels(
            IEnumerable<IMediaBaseModel> mediaBaseModels)
        {
            return mediaBaseModels.OfType<IExtensionMediaModel>().ToList();
        }

        private static string Serialize(object genxData)
        {
            // this method ensures that the serialized output does not start with the BOM (byte order mark, /0xefbbbf)
            // which would crash the XmlSerializer if used on deserialization (though OWIP software would always survive this case)
            var namespaces = new XmlSerializerNamespaces();
            // An empty prefix mapping stops XmlSerializer from emitting its default xsi and xsd
            // declarations.
            namespaces.Add(string.Empty, string.Empty);
            // Any schema-instance attribute the serializer writes will use the "instance" prefix.
            namespaces.Add("instance", "http://www.w3.org/2001/XMLSchema-instance");

            using var memoryStream = new MemoryStream(); 
            // Passing false to UTF8Encoding is what keeps the BOM out of the bytes; the same
            // encoding decodes them back into a string at the end.
            var encoding = new UTF8Encoding(false);
            var settings = new XmlWriterSettings { Encoding = encoding };
            // The writer is disposed before the stream is read, which flushes buffered output;
            // reading inside this block could miss data.
            using (var writer = XmlWriter.Create(memoryStream, settings))
            {
                try
                {
                    var serializer = new XmlSerializer(typeof(GenericImExportData));
                    serializer.Serialize(writer, genxData, namespaces);
                }
                catch (Exception ex)
                {
                    // Any serializer error is rethrown with the original exception kept as the
                    // inner exception.
                    throw new OwsInvalidDataException("The given data cannot be serialized", ex);
                }
            }

            return encoding.GetString(memoryStream.ToArray());
        }
        
        /// <summary>
        /// The checks are ordinal substring tests applied in order. For example, any path
        /// containing "ExternalLegacyMetadata" is dropped, a path under "Evvovik.Business.Codecs"
        /// without "AcquisitionInfoS4" is dropped, and a path in neither namespace is kept unless
        /// it contains "EvvovikTiffRawInfo".
        /// </summary>
        private static bool IsRelevantPath(string path)
        {
            if (path.Contains("ExternalLegacyMetadata"))
                return false;

            if (new[]
                {
                    "OWS.Internal.MediaSessionPersistence", "Evvovik.Business.Codecs"
                }.Any(path.Contains))
            {
                // A path in these namespaces that also contains EvvovikTiffRawInfo is still kept
                // when it contains AcquisitionInfoS4, because this check comes first.
                return path.Contains("AcquisitionInfoS4");
            }

            if (path.Contains("EvvovikTiffRawInfo"))
                return false;

            return true;
        }

        /// <summary>
        /// Null paths are filtered out, so models without a file or preview path produce no entry
        /// and no load.
        /// </summary>
        private static IEnumerable<string> GetNonNullDtoParts(IEnumerable<IMediaBaseModelInternal> extensionMBMs,
            Func<IMediaBaseModelInternal, string> selector)
        {
            return extensionMBMs.Select(selector).Where(selectorString => selectorString is not null);
        }

        /// <summary>
        /// Returns the image Guid paired with the default raster image's pixel data.
        /// </summary>
        private (Guid, byte[])? TryGetUnfilteredImages(IRasterImageModelInternal rasterImage)
        {
            // only if view filters are applied, this returns the pixel data of the default raster image, otherwise null
            if (!rasterImage.AcquisitionInfo.MediaFrameConfiguration.ViewFilterParameter.ToList().Any())
                return null;

            return (rasterImage.Guid, rasterImage.DefaultRasterImage.PixelData);
        }

        /// <summary>
        /// Only images whose raw acquisition info is an AcquisitionInfoS42 with at least one filter
        /// info, and which have a stored patch with pixels, produce a result; every other case
        /// returns null.
        /// </summary>
        private (Guid, byte[])? TryGetUnfilteredImportedImages(IRasterImageModelInternal rasterImage)
        {
            if (rasterImage.AcquisitionInfoSource is null)
                return null;

            var acquisitionInfo =
                rasterImage.AcquisitionInfoSource?.RawAcquisitionInfo as AcquisitionInfoS42;

            if (acquisitionInfo is null)
                return null;

            if (!acquisitionInfo.ImageProcessingHints.FilterInfos.Any())
                return null;

            var serializableStream = _acquisitionInfoPatchGateway.TryLoadAcquisitionInfoPatch(rasterImage)?.Pixels;

            if (serializableStream is null)
                return null;

            // The pixels are converted to Stream and then cast to MemoryStream; if the underlying
            // stream is any other type, the cast throws InvalidCastException.
            var memoryStream = (MemoryStream)(Stream)serializableStream;

            // MemoryStream.ToArray copies the whole content regardless of the stream's position.
            return (rasterImage.Guid, memoryStream.ToArray());
        }

        /// <summary>
        /// The header stays null when the image is not an internal model or has no default raster
        /// image; OrientationMarkersBurnedIn takes the same provider value for every image.
        /// </summary>
        private AcquisitionInfoPatchImExport BuildAcquisitionInfoPatches(IRasterImageModel rasterImage)
        {
            var rasterImageHeader = (rasterImage as IRasterImageModelInternal)?.DefaultRasterImage?.Header;

            var genAcqInfoPatch = new AcquisitionInfoPatchImExport
            {
                Guid = rasterImage.Guid,
                OrientationMarkersBurnedIn = _exportDecisionProvider.ApplyOrientationMarkers,
                Header = TryConvert(rasterImageHeader)
            };

            return genAcqInfoPatch;
        }

        /// <summary>
        /// Copies dimensions, stride and physical pixel size, and writes the pixel format as its
        /// enum name; a null header yields null.
        /// </summary>
        private RasterImageHeaderImExport TryConvert(RasterImageHeader header)
        {
            if (header is not null)
            {
                var genHeader = new RasterImageHeaderImExport
                {
                    PixelWidth = header.PixelWidth,
                    PixelHeight = header.PixelHeight,
                    PixelFormat = header.Format.ToString(),
                    Stride = header.Stride,
                    PhysicalPixelSizeX = header.PhysicalPixelSizeX,
                    PhysicalPixelSizeY = header.PhysicalPixelSizeY,
                };

                return genHeader;
            }

            return default;
        }

        /// <summary>
        /// Only additional scans that have viewset metadata with at least one view box appear in
        /// the result.
        /// </summary>
        private List<ViewsetImExport> TryGetViewsets(IScanModel[] additionalFmxScans)
        {
            return additionalFmxScans.Select(TryGetViewset).Where(viewset => viewset != null).ToList();
        }

        /// <summary>
        /// Missing metadata and missing or empty view boxes both lead to null; substituting an
        /// empty list only sends a null box list into the emptiness check.
        /// </summary>
        private ViewsetImExport TryGetViewset(IScanModel scanModel)
        {
            var metadata = _viewsetRepository.LoadMetadata(scanModel);
            if (metadata is null)
            {
                return null;
            }

            var viewBoxes = metadata.ViewBoxes;
            if (viewBoxes is null)
            {
                viewBoxes = new List<ViewBoxDto>();
            }

            if (!viewBoxes.Any())
                return null;

            return ExportMappings.ToGenx(metadata, scanModel);
        }

        /// <summary>
        /// Keys are the media models' Guids, not the order Guids; ToDictionary throws
        /// ArgumentException if two models share a Guid.
        /// </summary>
        private IDictionary<Guid, IOrderModel> CollectRelevantOrders(IReadOnlyCollection<IMediaBaseModel> mediaBaseModels)
        {
            return mediaBaseModels
                .Where(mediaBaseModel => mediaBaseModel.Order is not null)
                .ToDictionary(key => key.Guid, value => (IOrderModel)value.Order);
        }

        /// <summary>
        /// Non-scan media resolved from a parent order is discarded by the OfType filter as well.
        /// </summary>
        private IEnumerable<IScanModel> CollectFmxScans(ICollection<IOrderModel> directOrders)
        {
            // Parent orders without media are dropped; each parent is resolved once, so siblings
            // sharing a parent yield a single scan.
            return directOrders.Select(order => order.Parent).Where(guid => guid.HasValue).Distinct()
                .Select(guid => _orderManager.GetOrderModel(guid.Value)).Select(orderModel => _mediaManager
                    .GetMediaModelFromOrder(orderModel)).OfType<IScanModel>();
        }

        /// <summary>
        /// Collects user references from the findings' responsible doctors, the orders' indicating
        /// doctors, and the radiology techs of orders implementing IAccessRadiologyTech. It then
        /// returns the matching entries from GetAllUsers, so a referenced user that the manager
        /// does not list is left out.
        /// </summary>
        private IReadOnlyCollection<IUserModel> CollectRelevantUsers(IEnumerable<IFindingModel> findingModels,
            IReadOnlyCollection<IOrderModel> orderModels)
        {
            var findingUsers = findingModels.Select(findingModel => findingModel.ResponsibleDoctor);
            var orderModelUsers = orderModels.Select(orderModel => (IUserModel)orderModel.IndicatingDoctor);
            var radiologyTechs = orderModels.OfType<IAccessRadiologyTech>()
                .Select(orderModel => (IUserModel)orderModel.RadiologyTech);

            var userGuids = findingUsers.Concat(orderModelUsers).Concat(radiologyTechs).Where(userModel => userModel is not null)
                .Select(userModel => userModel.Guid).Distinct().ToList();

            return _userManager.GetAllUsers().Where(userModel => userGuids.Contains(userModel.Guid)).ToList();
        }

        private Dictionary<string, byte[]> BuildFileContents(
            IReadOnlyCollection<IMediaBaseDescriptorModel> descriptors, IReadOnlyCollection<string> paths,
            IReadOnlyCollection<IExtensionMediaModel> extensionMediaModels,
            IReadOnlyCollection<(Guid, byte[])> unfilteredBaseImages)
        {
            using var progessSequence = _progessSequenceFactory();
            var extensionMediaModelsBase = extensionMediaModels.OfType<IMediaBaseModelInternal>().ToList();
            // Each extension model counts twice, once for its file and once for its preview; for
            // example, 3 descriptors, 5 paths, 2 extension models and 1 image give 3 + 5 + 4 + 1 =
            // 13.
            var numberOfEntries = descriptors.Count + paths.Count + extensionMediaModelsBase.Count * 2 +
                                  unfilteredBaseImages.Count;
            progessSequence.PublishStart(BasicResources.ProgressGenericExportBinary, 1, 1, numberOfEntries);

            // The aggregator gets the same progress sequence; each AddEntries call passes a
            // prefix, the items, a key selector and a loader for the bytes.
            var keyValueAggregator = new KeyValueAggregator(progessSequence);

            keyValueAggregator.AddEntries("DESCRIPTOR_ICON_", descriptors, descriptor => descriptor.LogicalName,
                descriptor => _mediaBaseDescriptorManager.TryGetIconData(descriptor, false));

            keyValueAggregator.AddEntries("CHUNK_", paths, path => path, virtualPath =>
            {
                // Each chunk stream is disposed as soon as its bytes are read, so only one chunk
                // stream is open at a time.
                using var stream = _chunkService.Load(virtualPath);
                return stream.ReadAllBytes(0);
            });

            keyValueAggregator.AddEntries("EXTENSION_MEDIA_",
                GetNonNullDtoParts(extensionMediaModelsBase,
                    mbmInternal => mbmInternal.MediaBase.FilePath), path => path,
                virtualPath =>
                {
                    using var stream = _chunkService.Load(virtualPath);
                    return stream.ReadAllBytes(0);
                });

            keyValueAggregator.AddEntries("EXTENSION_PREVIEW_",
                GetNonNullDtoParts(extensionMediaModelsBase,
                    mbmInternal => mbmInternal.MediaBase.PreviewFilePath), path => path,
                virtualPath =>
                {
                    using var stream = _chunkService.Load(virtualPath);
                    return stream.ReadAllBytes(0);
                });

            // The key is the image Guid's default string form and the value is the pixel data
            // already collected, so nothing is loaded here.
            keyValueAggregator.AddEntries("UNFILTERED_RASTER_IMAGE_", unfilteredBaseImages,
                rasterImage => rasterImage.Item1.ToString(), rasterImage => rasterImage.Item2);

            return keyValueAggregator.ExportFiles;
        }
    }
}
