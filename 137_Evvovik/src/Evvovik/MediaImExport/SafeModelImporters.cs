/*
 * Writes imported media-related records (chunks, orders, findings, viewsets, extension media and
 * acquisition-info patches) against media base models that already exist, looked up by the GUID
 * each record carried in the import source. The `mbmsByOldGuid` dictionary is shared by every
 * public method and maps those old GUIDs to the new models. Chunk paths are rewritten by swapping
 * old GUID text for new GUID text before saving. Per-item work runs inside
 * `ExecuteAndShieldSemanticExceptions` or an equivalent try/catch, so a failing item is logged as
 * a warning and the loop moves on, while timeouts and communication errors end the whole call.
 * Orders and extension media first resolve their descriptors through
 * `EnsureDescriptorsOrFilterSafe`, and items whose descriptor could not be resolved are skipped or
 * fall back to "Image".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Evvovik.Business.Import;
using Evvovik.MediaImExport.GenericImExport.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.Model.MediaBaseDescriptor;
using VelnoLin.Data.ChunkManagement.Contracts;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace Evvovik.MediaImExport
{
    /// <summary>
    /// Implements save methods for all media affecting objects. Apart from argument checks, these methods only
    /// rethrow timeouts and communication errors. Everything else import-relevant is logged using the injected Logger.
    /// </summary>
    public partial class SafeModelImporters : ISafeModelImporters
    {
        private readonly ILogger _logger;
        private readonly IFindingManager _findingManager;
        /// <summary>
        /// Builds order and finding models and gets or creates descriptor models; each call is
        /// wrapped by the shielding helper at its call sites.
        /// </summary>
        private readonly ModelImportFactories _factories;
        /// <summary>
        /// Receives each chunk stream under its GUID-rewritten path.
        /// </summary>
        private readonly IChunkService _chunkService;
        private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;
        private readonly IViewsetRepository _viewsetRepository;
        private readonly IAcquisitionInfoPatchGateway _acquisitionInfoPatchGateway;
        private readonly IMediaStorageDataService _mediaStorageDataService;
        private readonly IMediaStorageInfoFactory _mediaStorageInfoFactory;

        public SafeModelImporters(
            ILoggerService loggerService,
            IFindingManager findingManager,
            IChunkService chunkService,
            ModelImportFactories factories,
            IViewsetRepository viewsetRepository,
            IAcquisitionInfoPatchGateway acquisitionInfoPatchGateway,
            IMediaBaseDescriptorManager mediaBaseDescriptorManager,
            IMediaStorageDataService mediaStorageDataService,
            IMediaStorageInfoFactory mediaStorageInfoFactory)
        {
            // The logger is obtained for the runtime type, so warnings are attributed to the
            // concrete instance's class.
            _logger = loggerService.GetLogger(GetType());
            _findingManager = findingManager;
            _chunkService = chunkService;
            _factories = factories;
            _viewsetRepository = viewsetRepository;
            _acquisitionInfoPatchGateway = acquisitionInfoPatchGateway;
            _mediaBaseDescriptorManager = mediaBaseDescriptorManager;
            _mediaStorageDataService = mediaStorageDataService;
            _mediaStorageInfoFactory = mediaStorageInfoFactory;
        }

        /// <summary>
        /// Saves all <paramref name="relevantChunks"/>. Replaces paths with GUID placeholders.
        /// </summary>
        public async Task ImportChunksSafeAsync(IDictionary<string, Stream> relevantChunks, IDictionary<Guid, IMediaBaseModel> mbmsByOldGuid, IReadOnlyCollection<ExtensionMediaImportInfo> extensionMedia, CancellationToken cancellationToken)
        {
            // Unlike the synchronous overload there are no null checks and no filtering of
            // already-read streams, so every entry in `relevantChunks` is attempted.
            foreach (var chunk in relevantChunks)
            {
                // Cancellation is checked before each chunk, and in-flight saves also receive the
                // token. OperationCanceledException and CommunicationException propagate and end
                // the import, as timeouts do.
                cancellationToken.ThrowIfCancellationRequested();
                // The path is computed outside the try block, so an exception from the rewrite
                // itself is not logged here and propagates to the caller.
                string effectivePath = GetEffectiveChunkPath(chunk.Key, mbmsByOldGuid, extensionMedia);

                try
                {
                    // The using block disposes the chunk stream whether `SaveAsync` succeeds or
                    // throws.
                    using (chunk.Value)
                    {
                        await _chunkService.SaveAsync(effectivePath, chunk.Value, cancellationToken).ConfigureAwait(false);
                    }
                }
                catch (TimeoutException)
                {
                    throw;
                }
                catch (CommunicationException)
                {
                    throw;
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure is logged with the rewritten path and the loop continues
                    // with the next chunk.
                    _logger.Warn("Failed to import chunk " + effectivePath, ex);
                }
            }
        }

        /// <summary>
        /// Saves all <paramref name="relevantChunks"/>. Replaces paths with GUID placeholders.
        /// </summary>
        public void ImportChunksSafe(IDictionary<string, Stream> relevantChunks, IDictionary<Guid, IMediaBaseModel> mbmsByOldGuid, IReadOnlyCollection<ExtensionMediaImportInfo> extensionMedia)
        {
            if (relevantChunks == null) throw new ArgumentNullException("relevantChunks");
            if (mbmsByOldGuid == null) throw new ArgumentNullException("mbmsByOldGuid");
            if (extensionMedia == null) throw new ArgumentNullException("extensionMedia");

            // `GetNotReadChunks` copies the input into a new dictionary without read-once streams
            // that were already consumed, so those entries are skipped entirely.
            foreach (var chunk in GetNotReadChunks(relevantChunks))
            {
                string effectivePath = GetEffectiveChunkPath(chunk.Key, mbmsByOldGuid, extensionMedia);

                // Path rewriting happens before the shielded block, so only `Save` and `Dispose`
                // failures are turned into warnings.
                ExecuteAndShieldSemanticExceptions(() =>
                {
                    _chunkService.Save(effectivePath, chunk.Value);
                    chunk.Value.Dispose();
                },
                ex => _logger.Warn("Failed to import chunk " + effectivePath, ex));
            }
        }

        /// <summary>
        /// Saves all <paramref name="orderImportInfoExtendeds"/>.
        /// </summary>
        public void ImportExtendedOrdersSafe(IReadOnlyCollection<OrderImportInfoExtended> orderImportInfoExtendeds,
            IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid)
        {
            // Orders are grouped by parent GUID, and orders without a parent share the
            // `Guid.Empty` key. Example: A (no parent), B and C (parent A) give the groups {Empty:
            // [A], A: [B, C]}.
            var groupedOrderInfos = orderImportInfoExtendeds.GroupBy(key => key.ParentGuid ?? Guid.Empty).ToArray();

            // Group keys are distinct, so `SingleOrDefault` finds at most one group. If no order
            // lacks a parent, every order is treated as top-level and the child groups are
            // cleared, so no parent links are set.
            IEnumerable<OrderImportInfoExtended> parentlessOrders = groupedOrderInfos.SingleOrDefault(grouping => grouping.Key == Guid.Empty);
            if (parentlessOrders == null)
            {
                parentlessOrders = orderImportInfoExtendeds;
                groupedOrderInfos = new IGrouping<Guid, OrderImportInfoExtended>[0];
            }

            // Descriptors are deduplicated by logical name, and the first occurrence of each name
            // wins. This keeps `EnsureDescriptorsOrFilterSafe` from hitting a duplicate dictionary
            // key.
            var extendedDescriptors = orderImportInfoExtendeds
                .Where(orderImportInfoExtended => orderImportInfoExtended.DescriptorInfo.HasValue)
                .Select(orderImportInfoExtended => orderImportInfoExtended.DescriptorInfo.Value)
                .ToLookup(descriptor => descriptor.LogicalName)
                .Select(grouping => grouping.First())
                .ToList();

            var descriptorModels = EnsureDescriptorsOrFilterSafe(extendedDescriptors);
            
            // "Image" is guaranteed a key because `DoImportOrder` falls back to it when an order's
            // descriptor was not resolved.
            if (!descriptorModels.ContainsKey("Image"))
            {
                descriptorModels.Add("Image", _mediaBaseDescriptorManager.TryGetByLogicalName("Image"));
            }

            // Only parentless orders and their direct children are visited. An order whose parent
            // is itself a child matches no group looked up here and is not imported by this loop.
            foreach (var orderImportInfo in parentlessOrders)
            {
                IOrderModel parent = DoImportOrder(orderImportInfo, null, mbmsByOldGuid, descriptorModels);

                // The lookup uses the order's own GUID from the import data, not the GUID of the
                // newly created model.
                var childOrders = groupedOrderInfos.SingleOrDefault(grouping => grouping.Key == orderImportInfo.Guid);
                if (childOrders == null)
                {
                    continue;
                }

                foreach (var currentOrder in childOrders)
                {
                    // If the parent failed to import, `parent` is null and the child is still
                    // created, without a parent GUID.
                    IOrderModel child = DoImportOrder(currentOrder, parent?.Guid, mbmsByOldGuid, descriptorModels);

                    if (parent != null && child != null)
                    {
                        // The parent GUID is passed to the factory and then also assigned on the
                        // created child model.
                        child.Parent = parent.Guid;
                    }
                }
            }
        }

        /// <summary>
        /// Saves all <paramref name="orderImportInfos"/>.
        /// </summary>
        public void ImportOrdersSafe(IEnumerable<OrderImportInfo> orderImportInfos, IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid)
        {
            // An unknown `AssociatedMedia` GUID makes the dictionary indexer throw
            // `KeyNotFoundException`. That is shielded, so the order is logged and skipped.
            foreach (var currentOrder in orderImportInfos)
            {
                ExecuteAndShieldSemanticExceptions(() =>
                {
                    IOrderModel model = _factories.CreateOrderModel(currentOrder, mbmsByOldGuid[currentOrder.AssociatedMedia]);
                    ((INewMediaBaseModel)mbmsByOldGuid[currentOrder.AssociatedMedia]).SetOrder(model);
                },
                ex => _logger.Warn(string.Format("Failed to import order {0}", currentOrder), ex));
            }
        }

        /// <summary>
        /// Saves all <paramref name="findingImportInfos"/>. If one fails, all of them fail!
        /// </summary>
        public void ImportFindingsSafe(IEnumerable<FindingImportInfo> findingImportInfos, IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid)
        {
            // The whole batch runs in one shielded call. `ToList` builds every model before
            // `SaveFindings`, so a single missing media GUID means `SaveFindings` is never called
            // and one warning covers all findings.
            ExecuteAndShieldSemanticExceptions(() =>
            {
                var findingModels = findingImportInfos.Select(findingImportInfo =>
                        _factories.CreateFindingModel(findingImportInfo, mbmsByOldGuid[findingImportInfo.AssociatedMedia])).ToList();

                _findingManager.SaveFindings(findingModels);
            },
            ex => _logger.Warn(string.Format("Failed to import findings {0}", findingImportInfos), ex));
        }

        /// <summary>
        /// Saves all <paramref name="viewsetImportInfos"/>.
        /// </summary>
        public void ImportViewsetsSafe(IEnumerable<ViewsetImportInfo> viewsetImportInfos, IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid)
        {
            foreach (ViewsetImportInfo viewsetImportInfo in viewsetImportInfos)
            {
                // Viewsets whose scan was not imported are skipped without a log entry.
                var scan = mbmsByOldGuid.TryGetNullableValue(viewsetImportInfo.FmxScanGuid);
                if (scan == null)
                {
                    continue;
                }

                ExecuteAndShieldSemanticExceptions(() =>
                    {
                        // View boxes whose image was not imported are kept, with `Guid.Empty` as
                        // their image GUID (see the view box `Convert`).
                        var viewset = Convert(viewsetImportInfo, mbmsByOldGuid);
                        _viewsetRepository.SaveMetadata(scan.Guid, viewset);
                    },
                    ex => _logger.Warn(string.Format("Failed to import viewset for GUID {0}", viewsetImportInfo.FmxScanGuid), ex));
            }
        }
        
        /// <summary>
        /// Stores the <paramref name="extensionMedia"/> using the <see cref="IMediaStorageDataService"/>.
        /// </summary>
        public void ImportExtensionMediaSafe(IReadOnlyCollection<ExtensionMediaImportInfo> extensionMedia, IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid)
        {
            // `Distinct` relies on the equality of `MediaDescriptorImportInfo`, not on the logical
            // name. Two entries with the same name but other differing values both reach
            // `EnsureDescriptorsOrFilterSafe`, where the second `Add` throws and is logged,
            // leaving the first.
            var extensionDescriptors = extensionMedia
                .Where(extensionMedium => extensionMedium.DescriptorInfo.HasValue)
                .Select(extensionMedium => extensionMedium.DescriptorInfo.Value)
                .Distinct()
                .ToList();

            var importDescriptorsForExtensionMedia = EnsureDescriptorsOrFilterSafe(extensionDescriptors);
            // One timestamp is captured and shared by every extension medium in this call.
            var now = DateTime.Now;

            foreach (var extensionMediaInfo in extensionMedia)
            {
                var parent = TryGetParent(mbmsByOldGuid, extensionMediaInfo);
                if (parent == null)
                {
                    _logger.Warn(string.Format("Failed to import extension media GUID {0}. Could not find parent!", extensionMediaInfo.Guid));
                    continue;
                }

                // The lookup uses `DescriptorLogicalName`, so a medium is skipped when its
                // descriptor failed to resolve or when no entry supplied a descriptor with that
                // name.
                if (!importDescriptorsForExtensionMedia.ContainsKey(extensionMediaInfo.DescriptorLogicalName))
                {
                    _logger.Warn(string.Format("Failed to import extension media GUID {0}. Descriptor '{1}' missing!", extensionMediaInfo.Guid, extensionMediaInfo.DescriptorLogicalName));
                    continue;
                }

                ImportSingleExtensionMediaSafe(extensionMediaInfo, importDescriptorsForExtensionMedia[extensionMediaInfo.DescriptorLogicalName], parent, now);
            }
        }

        /// <summary>
        /// Stores acquisition-info patches.
        /// </summary>
        public void ImportAcquisitionInfoPatchesSafe(IReadOnlyCollection<AcquisitionInfoPatchImportInfo> acquisitionInfoPatches, IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid)
        {
            // Each patch is shielded separately. An `AffectedMediaGuid` not present in the
            // dictionary throws `KeyNotFoundException`, which is logged, and the loop continues.
            foreach (var acquisitionInfoPatch in acquisitionInfoPatches)
            {
                ExecuteAndShieldSemanticExceptions(() => _acquisitionInfoPatchGateway.StorePatch(mbmsByOldGuid[acquisitionInfoPatch.AffectedMediaGuid], ConvertAcquisitionInfoPatch(acquisitionInfoPatch)),
                    ex => _logger.Warn(string.Format("Failed to store acquisition info patch for GUID {0}", acquisitionInfoPatch.AffectedMediaGuid), ex));
            }
        }
        
        /// <summary>
        /// Candidate GUID pairs come from every imported model, followed by extension media that
        /// have a `NewGuid`. The first pair whose old GUID appears in the path decides the rewrite,
        /// and a path containing none of them is returned unchanged. The query is rebuilt and
        /// re-enumerated for every chunk.
        /// </summary>
        private static string GetEffectiveChunkPath(string currentPath, IDictionary<Guid, IMediaBaseModel> mbmsByOldGuid, IReadOnlyCollection<ExtensionMediaImportInfo> extensionMedia)
        {
            var tuplesForReplacement = mbmsByOldGuid.Select(pair => new GuidReplacementData { OldGuid = pair.Key, NewGuid = pair.Value.Guid })
                .Concat(extensionMedia.Where(extensionMedium => extensionMedium.NewGuid.HasValue).Select(extensionMedium => new GuidReplacementData { OldGuid = extensionMedium.Guid, NewGuid = extensionMedium.NewGuid.Value }));

            return tuplesForReplacement.Select(guidPair => EffectiveChunkPath(currentPath, guidPair.OldGuid, guidPair.NewGuid))
                .FirstOrDefault(chunkPath => chunkPath != null) ?? currentPath;
        }

        /// <summary>
        /// Matching uses `Guid.ToString()`, which gives the lowercase hyphenated form, and ordinal,
        /// case-sensitive `Contains` and `Replace`. Uppercase or brace-wrapped GUIDs in a path
        /// therefore do not match.
        /// </summary>
        private static string EffectiveChunkPath(string currentPath, Guid oldGuid, Guid newGuid)
        {
            string oldGuidString = oldGuid.ToString();

            if (currentPath.Contains(oldGuidString))
            {
                string newGuidString = newGuid.ToString();
                // After the full GUID is swapped, every remaining occurrence of its first four
                // characters is swapped too. Example: old 1a2b3c4d-…, new 9f8e7d6c-…, path
                // "1a2b/1a2b3c4d-…/x" becomes "9f8e/9f8e7d6c-…/x".
                return currentPath.Replace(oldGuidString, newGuidString)
                    .Replace(oldGuidString.Substring(0, 4), newGuidString.Substring(0, 4));
            }

            // Null means no match, which lets `FirstOrDefault` move on to the next pair.
            return null;
        }

        /// <summary>
        /// Each view box's image GUID is translated to the new model's GUID. Unmatched images
        /// become null here, and the view box `Convert` turns that into `Guid.Empty`.
        /// </summary>
        private static ViewsetDto Convert(ViewsetImportInfo viewsetImportInfo, IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid)
        {
            var viewboxes = viewsetImportInfo.ViewBoxes.Select(info => Convert(info, mbmsByOldGuid.TryGetNullableValue(info.AssociatedImageGuid)?.Guid)).ToList();

            return new ViewsetDto
            {
                AssociatedMediaDescriptorName = viewsetImportInfo.AssociatedMediaDescriptorName,
                TotalSize = Convert(viewsetImportInfo),
                ViewBoxes = viewboxes,
            };
        }

        /// <summary>
        /// Copies only the height and width of the total size into the target DTO type.
        /// </summary>
        private static VelnoLin.Data.Dto.Viewsets.Size Convert(ViewsetImportInfo viewsetImportInfo)
        {
            var size = new VelnoLin.Data.Dto.Viewsets.Size();
            size.Height = viewsetImportInfo.TotalSize.Height;
            size.Width = viewsetImportInfo.TotalSize.Width;
            return size;
        }

        /// <summary>
        /// `Guid.Empty` marks a view box whose associated image was not among the imported models.
        /// </summary>
        private static ViewBoxDto Convert(ViewboxImportInfo viewboxImportInfo, Guid? newGuid)
        {
            var viewboxDto = new ViewBoxDto
            {
                AnatomicRegion = viewboxImportInfo.AnatomicRegion,
                AssociatedImageGuid = newGuid ?? Guid.Empty,
                Frame = ConvertRect(viewboxImportInfo.Frame),
                MediaDescriptorLogicalName = viewboxImportInfo.MediaDescriptorLogicalName,
                OrderPosition = viewboxImportInfo.OrderPosition,
                SensorRotation = viewboxImportInfo.SensorRotation
            };

            return viewboxDto;
        }

        /// <summary>
        /// Copies width, height and position field by field into the viewset DTO rectangle.
        /// </summary>
        private static VelnoLin.Data.Dto.Viewsets.Rect ConvertRect(ViewboxRectImportInfo viewboxRectImportInfo)
        {
            var rect = new VelnoLin.Data.Dto.Viewsets.Rect
            {
                Width = viewboxRectImportInfo.Width,
                Height = viewboxRectImportInfo.Height,
            };
            rect.X =viewboxRectImportInfo.X;
            rect.Y = viewboxRectImportInfo.Y;

            return rect;
        }

        /// <summary>
        /// The orientation flag is always carried. Pixels and header are attached only when both
        /// are present, so a patch with just one of them stores neither.
        /// </summary>
        private static AcquisitionInfoPatch ConvertAcquisitionInfoPatch(AcquisitionInfoPatchImportInfo info)
        {
            var patch = new AcquisitionInfoPatch()
            {
                OrientationMarkersBurnedIn = info.OrientationMarkersBurnedIn
            };

            if (info.Header != null && info.Pixels != null)
            {
                patch.Pixels = (SerializableStream)new MemoryStream(info.Pixels);
                patch.Header = ConvertRasterImageHeader(info.Header);
            }
            
            return patch;
        }

        /// <summary>
        /// The pixel format is stored as the enum value's name string.
        /// </summary>
        private static SerializableRasterImageHeader ConvertRasterImageHeader(RasterImageHeader dto)
        {
            var header = new SerializableRasterImageHeader
            {
                PixelWidth = dto.PixelWidth,
                PixelHeight = dto.PixelHeight,
                PixelFormat = dto.Format.ToString(),
                Stride = dto.Stride,
                PhysicalPixelSizeX = dto.PhysicalPixelSizeX,
                PhysicalPixelSizeY = dto.PhysicalPixelSizeY
            };

            return header;
        }

        /// <summary>
        /// Returns null both when the medium has no parent and when the parent was not imported.
        /// The caller logs both cases with the same "Could not find parent" message.
        /// </summary>
        private static IMediaBaseModel TryGetParent(IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid, ExtensionMediaImportInfo extensionMediaInfo)
        {
            if (extensionMediaInfo.Parent == null)
            {
                return null;
            }

            if (!mbmsByOldGuid.ContainsKey(extensionMediaInfo.Parent.Value))
            {
                return null;
            }

            return mbmsByOldGuid[extensionMediaInfo.Parent.Value];
        }

        /// <summary>
        /// Only `TimeoutException` and `CommunicationException` escape. Everything else, including
        /// `OperationCanceledException`, goes to `onNonWcfException`, and an exception thrown by
        /// that handler propagates.
        /// </summary>
        private static void ExecuteAndShieldSemanticExceptions(Action toExecute, Action<Exception> onNonWcfException)
        {
            try
            {
                toExecute();
            }
            catch (TimeoutException)
            {
                throw;
            }
            catch (CommunicationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                onNonWcfException(ex);
            }
        }

        /// <summary>
        /// Returns null when model creation fails. If creation succeeds but `SetOrder` throws, the
        /// created model is still returned even though a warning is logged.
        /// </summary>
        private VelnoLin.Business.OrderManagement.Contracts.IOrderModel DoImportOrder(OrderImportInfoExtended currentOrder, Guid? parentGuid,
            IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid, IReadOnlyDictionary<string, IMediaBaseDescriptorModel> descriptorModels)
        {
            string logicalName = currentOrder.MediaBaseDescriptorLogicalName;

            // A missing descriptor is not fatal: the order is created with the "Image" descriptor
            // that `ImportExtendedOrdersSafe` ensured is present.
            if (!descriptorModels.ContainsKey(logicalName))
            {
                _logger.Warn(string.Format("Failed to find descriptor of import order with GUID {0}. Descriptor '{1}' missing. Using default image descriptor.",
                    currentOrder.Guid, logicalName));

                logicalName = "Image";
            }

            IOrderModel order = null;

            ExecuteAndShieldSemanticExceptions(() =>
                {
                    var mbm = mbmsByOldGuid[currentOrder.AssociatedMedia];
                    // The lambda assigns the captured local, which is how the result leaves the
                    // shielded call.
                    order = _factories.CreateOrderModel(currentOrder, parentGuid, descriptorModels[logicalName], mbm);
                    ((INewMediaBaseModel)mbm).SetOrder(order);
                },
                ex => _logger.Warn(string.Format("Failed to import order {0}", currentOrder), ex));

            return order;
        }

        /// <summary>
        /// Returns a logical-name-to-model map that holds only descriptors that were fetched or
        /// created successfully. A failure or duplicate name is logged and that descriptor is left
        /// out, so callers must check keys before indexing.
        /// </summary>
        private Dictionary<string, IMediaBaseDescriptorModel> EnsureDescriptorsOrFilterSafe(IEnumerable<MediaDescriptorImportInfo> extensionDescriptors)
        {
            var importDescriptorsForExtensionMedia = new Dictionary<string, IMediaBaseDescriptorModel>();
            foreach (var descriptor in extensionDescriptors)
            {
                ExecuteAndShieldSemanticExceptions(() =>
                {
                    var mbd = (IMediaBaseDescriptorModel)_factories.GetOrCreateDesciptor(descriptor);
                    importDescriptorsForExtensionMedia.Add(descriptor.LogicalName, mbd);
                },
                    ex =>
                    {
                        string warningMessage = "Failed to insert or read descriptor " + descriptor.LogicalName;
                        _logger.Warn(warningMessage, ex);
                    });
            }
            return importDescriptorsForExtensionMedia;
        }

        /// <summary>
        /// Only `mediaContent` is required. A null preview gives a null preview stream, and a null
        /// path gives a null extension from `Path.GetExtension`. Both byte arrays are wrapped in
        /// new `MemoryStream` instances that are passed on to the factory.
        /// </summary>
        private IMediaStorageInfo CreateMediaStorageInfo(MediaBaseDto mediaBaseDto, byte[] mediaContent, string mediaFilePath, byte[] previewMediaContent, string previewMediaFilePath)
        {
            if (mediaContent == null)
            {
                throw new ArgumentNullException("mediaContent");
            }
            string mediaFileExtension = Path.GetExtension(mediaFilePath);

            MemoryStream previewStream = null;
            if (previewMediaContent != null)
            {
                previewStream = new MemoryStream(previewMediaContent);
            }

            string previewFileExtension = Path.GetExtension(previewMediaFilePath);

            var mediaContentStream = new MemoryStream(mediaContent);
            return _mediaStorageInfoFactory.Create(mediaBaseDto, mediaContentStream, mediaFileExtension, previewStream, previewFileExtension);
        }

        private IDictionary<string, Stream> GetNotReadChunks(IDictionary<string, Stream> chunks)
        {
            // Keeps every stream that is not read-once, plus read-once streams not yet read. The
            // condition reduces to "not read-once or not read".
            return chunks.Where(chunk => !(chunk.Value is IReadOnceStream) || (chunk.Value is IReadOnceStream) && !(chunk.Value as IReadOnceStream).IsRead())
                .ToDictionary(keyValuePair => keyValuePair.Key, keyValuePair => keyValuePair.Value);
        }

        /// <summary>
        /// Pairs an old GUID with its replacement while building the candidate list for chunk path
        /// rewriting.
        /// </summary>
        private struct GuidReplacementData
        {
            public Guid OldGuid;
            public Guid NewGuid;
        }
    }
}
