/*
 * Imports exported case content into storage, using the map from old GUIDs to newly created media
 * base models. Each public Import...Safe method handles its items one by one inside
 * ExecuteAndShieldSemanticExceptions, so a failing item is logged as a warning and skipped, while
 * TimeoutException and CommunicationException still reach the caller. Chunk paths are rewritten
 * from old to new GUIDs and are refused if they could leave the chunk storage. Orders are imported
 * parent first so that a child can point at its parent's new GUID. Descriptors are resolved or
 * created before orders and extension media, which are then looked up from that dictionary by
 * logical name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.Model.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools.Extensions;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace Evvovik.Business.Import
{
    /// <summary>
    /// Holds no per-import state; every method works only on its arguments and the injected
    /// services, so calls need no set order beyond having the media base models already created.
    /// </summary>
    public class SafeModelImporters : ISafeModelImporters
    {
        private readonly ILogger _logger;
        private readonly IFindingManager _findingManager;
        private readonly ModelImportFactories _factories;
        private readonly IChunkService _chunkService;
        private readonly IMediaBaseDataService _mediaBaseDataService;
        private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;
        private readonly IViewsetRepository _viewsetRepository;
        private readonly IAcquisitionInfoPatchGateway _acquisitionInfoPatchGateway;

        // Lifetime
        // ====================================================================
        public SafeModelImporters(
            ILoggerService loggerService,
            IFindingManager findingManager,
            IChunkService chunkService,
            IMediaBaseDataService mediaBaseDataService,
            ModelImportFactories factories,
            IViewsetRepository viewsetRepository,
            IAcquisitionInfoPatchGateway acquisitionInfoPatchGateway,
            IMediaBaseDescriptorManager mediaBaseDescriptorManager)
        {
            // The logger is named after the runtime type, so a subclass would log under its own
            // name.
            _logger = loggerService.GetLogger(GetType());

            _findingManager = findingManager;
            _chunkService = chunkService;
            _factories = factories;
            _viewsetRepository = viewsetRepository;
            _mediaBaseDataService = mediaBaseDataService;
            _acquisitionInfoPatchGateway = acquisitionInfoPatchGateway;
            _mediaBaseDescriptorManager = mediaBaseDescriptorManager;
        }


        // The actual actions.
        // ====================================================================
        public void ImportChunksSafe(IDictionary<string, byte[]> relevantChunks, IDictionary<Guid, IMediaBaseModel> mbmsByOldGuid,
            IReadOnlyCollection<ExtensionMediaImportInfo> extensionMedia)
        {
            // Keys are chunk paths from the export, values are their raw bytes.
            foreach (var chunk in relevantChunks)
            {
                // The export's path still contains old GUIDs, which are swapped for the new ones
                // before saving.
                var effectivePath = GetEffectiveChunkPath(chunk.Key, mbmsByOldGuid, extensionMedia);
                // Drive-rooted, UNC and ".." paths are logged and skipped; the remaining chunks
                // are still imported.
                if (!IsRelativeChunkPath(effectivePath))
                {
                    _logger.Warn($"Failed to import chunk {effectivePath}. Path leaves the chunk storage!");
                    continue;
                }
                // One chunk failing to save does not stop the loop over the others.
                ExecuteAndShieldSemanticExceptions(
                        () =>
                        {
                            using (var chunkStream = new MemoryStream(chunk.Value))
                            {
                                _chunkService.SaveChunk(new StorageInfo(effectivePath, chunkStream));
                            }
                        },
                    ex => _logger.Warn($"Failed to import chunk {effectivePath}", ex));
            }
        }

        public void ImportExtendedOrdersSafe(IReadOnlyCollection<OrderImportInfoExtended> orderImportInfoExtendeds, IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid)
        {
            // Child order groups by parent GUID
            var orderGroupsByParentGuid = orderImportInfoExtendeds
                .GroupBy(key => key.ParentGuid ?? Guid.Empty)
                .ToArray();

            // GroupBy keys are unique, so SingleOrDefault returns at most one group here and never
            // throws for duplicates.
            IEnumerable<OrderImportInfoExtended> topLevelOrders = orderGroupsByParentGuid
                .SingleOrDefault(grouping => grouping.Key == Guid.Empty);

            // No child orders, just import without error check
            if (topLevelOrders == null)
            {
                // When every order has a parent GUID, all orders are imported as top-level. The
                // empty group array means no child lookup succeeds.
                topLevelOrders = orderImportInfoExtendeds;
                orderGroupsByParentGuid = new IGrouping<Guid, OrderImportInfoExtended>[0];
            }

            // Keeps one descriptor per LogicalName, the first one met, so
            // EnsureDescriptorsOrFilterSafe never sees the same key twice.
            var extensionDescriptors = (orderImportInfoExtendeds
                .Where(orderImportInfoExtended => orderImportInfoExtended.DescriptorInfo.HasValue))
                .Select(orderImportInfoExtended => orderImportInfoExtended.DescriptorInfo.Value)
                .ToLookup(descriptor => descriptor.LogicalName)
                .Select(grouping => grouping.First())
                .ToList();

            // Descriptors that could not be read or created are left out of the result, and their
            // orders fall back to "Image" in DoImportOrder.
            var descriptorsByLogicalName = EnsureDescriptorsOrFilterSafe(extensionDescriptors);

            // The default descriptor should always be available. But it shold not cause a problem when it's not found.
            if (!descriptorsByLogicalName.ContainsKey("Image"))
            {
                // DoImportOrder switches to "Image" whenever a descriptor is missing, so this key
                // must be present for its indexer lookup to work.
                descriptorsByLogicalName.Add("Image", _mediaBaseDescriptorManager.TryGetByLogicalName("Image"));
            }

            // Only direct children of top-level orders are visited; an order whose parent is
            // itself a child is not imported by this loop.
            foreach (var orderImportInfo in topLevelOrders)
            {
                var importedOrder = DoImportOrder(orderImportInfo, null, mbmsByOldGuid, descriptorsByLogicalName);

                // Children are found through the group keyed by this order's old GUID from the
                // import.
                var importInfos = orderGroupsByParentGuid
                    .SingleOrDefault(grouping => grouping.Key == orderImportInfo.Guid /* I'm the parent! */);

                if (importInfos != null /* Are there child orders? */)
                {
                    foreach (var immediateChildOrder in importInfos)
                    {
                        // The child gets the parent's new GUID, or null when the parent failed to
                        // import.
                        var childOrder = DoImportOrder(immediateChildOrder, importedOrder?.Guid, mbmsByOldGuid, descriptorsByLogicalName);

                        // Parent is set again on the returned model; when the parent failed, the
                        // child keeps no parent.
                        if (importedOrder != null && childOrder != null)
                        {
                            childOrder.Parent = importedOrder.Guid;
                        }
                    }
                }
            }
        }

        public void ImportOrdersSafe(IEnumerable<OrderImportInfo> orderImportInfos, IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid)
        {
            // A missing AssociatedMedia key throws KeyNotFoundException inside the shield, so only
            // that order is logged and skipped.
            foreach (var currentOrder in orderImportInfos)
            {
                ExecuteAndShieldSemanticExceptions(
                    () =>
                    {
                        var order = _factories.CreateOrderModel(
                            currentOrder,
                            mbmsByOldGuid[currentOrder.AssociatedMedia]);
                        ((INewMediaBaseModel)mbmsByOldGuid[currentOrder.AssociatedMedia]).SetOrder(order);
                    },
                    ex => _logger.Warn($"Failed to import order {currentOrder}", ex));
            }
        }

        public void ImportFindingsSafe(IEnumerable<FindingImportInfo> findingImportInfos, IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid)
        {
            // All findings are built and saved in one shielded call, so a single bad finding or
            // missing media drops the whole batch.
            ExecuteAndShieldSemanticExceptions(
                () =>
                {
                    var findingModels = findingImportInfos.Select(findingImportInfo => _factories.CreateFindingModel(findingImportInfo, mbmsByOldGuid[findingImportInfo.AssociatedMedia])).ToList();
                    _findingManager.SaveFindings(findingModels);
                },
                ex => _logger.Warn($"Failed to import findings {findingImportInfos}", ex));
        }

        public void ImportViewsetsSafe(IEnumerable<ViewsetImportInfo> viewsetImportInfos, IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid)
        {
            foreach (var viewsetImportInfo in viewsetImportInfos)
            {
                // Viewsets whose scan is not among the imported models are skipped without a
                // warning.
                var scan = mbmsByOldGuid.TryGetNullableValue(viewsetImportInfo.FmxScanGuid);

                if (scan == null) continue;

                ExecuteAndShieldSemanticExceptions(
                    () =>
                    {
                        // The conversion also drops view boxes whose images were not imported.
                        var viewsetDto = Convert(viewsetImportInfo, mbmsByOldGuid);

                        _viewsetRepository.SaveMetadata(scan.Guid, viewsetDto);
                    },
                    ex => _logger.Warn($"Failed to import viewset for GUID {viewsetImportInfo.FmxScanGuid}", ex));
            }
        }

        public void ImportExtensionMediaSafe(IReadOnlyCollection<ExtensionMediaImportInfo> extensionMedia, IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid)
        {
            // Distinct compares whole descriptor values. Two entries with the same LogicalName but
            // other differing fields both survive, and the second then fails its Add in
            // EnsureDescriptorsOrFilterSafe and is logged.
            var extensionDescriptors = extensionMedia
                .Where(extensionMediaImportInfo => extensionMediaImportInfo.DescriptorInfo.HasValue)
                .Select(extensionMediaImportInfo => extensionMediaImportInfo.DescriptorInfo.Value)
                .Distinct()
                .ToList();

            var importDescriptorsByLogicalName = EnsureDescriptorsOrFilterSafe(extensionDescriptors);

            // One timestamp shared by every medium in this call, used for both insertion and
            // latest use.
            var sharedNow = DateTime.Now;

            foreach (var extensionImageInfo in extensionMedia)
            {
                // Media without a parent, or whose parent was not imported, cannot be attached and
                // are skipped.
                var parent = TryGetParent(mbmsByOldGuid, extensionImageInfo);

                if (parent == null)
                {
                    _logger.Warn(
                        $"Failed to import extension media GUID {extensionImageInfo.Guid}. Could not find parent!");
                    continue;
                }

                // The descriptor is missing here when its creation failed earlier in
                // EnsureDescriptorsOrFilterSafe.
                if (!importDescriptorsByLogicalName.ContainsKey(extensionImageInfo.DescriptorLogicalName))
                {
                    _logger.Warn(
                        $"Failed to import extension media GUID {extensionImageInfo.Guid}. Descriptor '{extensionImageInfo.DescriptorLogicalName}' missing!");
                    continue;
                }

                ImportSingleExtensionMediaSafe(
                    extensionImageInfo,
                    importDescriptorsByLogicalName[extensionImageInfo.DescriptorLogicalName], parent, sharedNow);
            }
        }

        public void ImportAcquisitionInfoPatchesSafe(IReadOnlyCollection<AcquisitionInfoPatchImportInfo> acquisitionInfoPatches, IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid)
        {
            foreach (var acquisitionInfoPatch in acquisitionInfoPatches)
            {
                // A patch whose media GUID is not in the map throws inside the shield and only
                // that patch is logged.
                ExecuteAndShieldSemanticExceptions(
                    () =>
                    {
                        var foundModel = mbmsByOldGuid[acquisitionInfoPatch.AffectedMediaGuid];

                        _acquisitionInfoPatchGateway.StorePatch(foundModel, Convert(acquisitionInfoPatch));
                    },
                    ex => _logger.Warn($"Failed to store acquisition info patch for GUID {acquisitionInfoPatch.AffectedMediaGuid}", ex));
            }
        }


        // Internal implementation details
        // ====================================================================

        private static string GetEffectiveChunkPath(string currentPath, IDictionary<Guid, IMediaBaseModel> mbmsByOldGuid, IReadOnlyCollection<ExtensionMediaImportInfo> extensionMedia)
        {
            // Old/new GUID pairs from the imported models come first, so they take precedence over
            // extension media pairs.
            var fromMbms = mbmsByOldGuid.Select(pair => new { oldGuid = pair.Key, newGuid = pair.Value.Guid });

            var fromExtensionMedia = extensionMedia
                .Where(extensionMedium => extensionMedium.NewGuid.HasValue)
                .Select(extensionMedium => new { oldGuid = extensionMedium.Guid, newGuid = extensionMedium.NewGuid.Value });

            // The sequence is lazy and stops at the first pair whose old GUID occurs in the path.
            // With no match, the path is returned unchanged.
            return fromMbms.Concat(fromExtensionMedia)
                .Select(it => EffectiveChunkPath(currentPath, it.oldGuid, it.newGuid))
                .Where(it => it != null)
                .FirstOrDefault() ?? currentPath;
        }

        /// <summary>
        /// Null or empty counts as relative. A colon, a leading double slash or backslash, or any
        /// segment equal to ".." after trimming makes the path non-relative. For example, "a/../b"
        /// splits into "a", "..", "b" and fails, while "a/b..c" passes.
        /// </summary>
        private static bool IsRelativeChunkPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return true;
            if (path.IndexOf(':') >= 0 || path.StartsWith(@"\\") || path.StartsWith("//")) return false;

            return path.Split('/', '\\').All(segment => segment.Trim() != "..");
        }

        /// <summary>
        /// Guid.ToString() gives the lowercase hyphenated form, and Contains is case-sensitive, so
        /// only paths that use that form match. Example: old "aaaa1111-…" and new "bbbb2222-…" turn
        /// "aaaa/aaaa1111-…/x" into "bbbb/bbbb2222-…/x". The full GUID is replaced first, then its
        /// four-character prefix.
        /// </summary>
        private static string EffectiveChunkPath(string currentPath, Guid oldGuid, Guid newGuid)
        {
            var fromGuid = oldGuid.ToString();
            if (!currentPath.Contains(fromGuid)) return null;

            var toGuid = newGuid.ToString();

            return currentPath
                .Replace(fromGuid, toGuid)
                .Replace(fromGuid.Substring(0, 4), toGuid.Substring(0, 4));
        }

        /// <summary>
        /// Copies only the viewset's total height and width.
        /// </summary>
        private static Size Convert(ViewsetImportInfo viewsetImportInfo)
        {
            return new Size
            {
                Height = viewsetImportInfo.TotalSize.Height,
                Width = viewsetImportInfo.TotalSize.Width,
            };
        }

        /// <summary>
        /// The view box points at the new image GUID, not the one from the export.
        /// </summary>
        private static ViewBoxDto Convert(ViewboxImportInfo viewboxImportInfo, Guid newGuid)
        {
            return new ViewBoxDto
            {
                AnatomicRegion = viewboxImportInfo.AnatomicRegion,
                AssociatedImageGuid = newGuid,
                Frame = Convert(viewboxImportInfo.Frame),
                MediaDescriptorLogicalName = viewboxImportInfo.MediaDescriptorLogicalName,
                OrderPosition = viewboxImportInfo.OrderPosition,
                SensorRotation = viewboxImportInfo.SensorRotation,
            };
        }

        private static VelnoLin.Data.Dto.Viewsets.Rect Convert(ViewboxRectImportInfo viewboxRectImportInfo)
        {
            return new VelnoLin.Data.Dto.Viewsets.Rect { Width = viewboxRectImportInfo.Width, Height = viewboxRectImportInfo.Height, X = viewboxRectImportInfo.X, Y = viewboxRectImportInfo.Y };
        }

        /// <summary>
        /// The orientation flag is always copied. Pixels and header are set only when both are
        /// present, otherwise both stay unset.
        /// </summary>
        private static AcquisitionInfoPatch Convert(AcquisitionInfoPatchImportInfo info)
        {
            var patch = new AcquisitionInfoPatch { OrientationMarkersBurnedIn = info.OrientationMarkersBurnedIn };

            if (info.Header != null && info.Pixels != null)
            {
                // serialization will dispose this memory stream
                patch.Pixels = (SerializableStream)new MemoryStream(info.Pixels);

                patch.Header = Convert(info.Header);
            }

            return patch;
        }

        /// <summary>
        /// The pixel format is stored by its enum name.
        /// </summary>
        private static SerializableRasterImageHeader Convert(RasterImageHeader dto)
        {
            return new SerializableRasterImageHeader
            {
                PixelWidth = dto.PixelWidth,
                PixelHeight = dto.PixelHeight,
                PixelFormat = dto.Format.ToString(),
                Stride = dto.Stride,
                PhysicalPixelSizeX = dto.PhysicalPixelSizeX,
                PhysicalPixelSizeY = dto.PhysicalPixelSizeY,
            };
        }

        /// <summary>
        /// Returns null both for media without a parent and for parents missing from the map; the
        /// caller treats both the same way.
        /// </summary>
        private static IMediaBaseModel TryGetParent(IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid, ExtensionMediaImportInfo extensionMediaInfo)
        {
            if (!extensionMediaInfo.Parent.HasValue) return null;

            var parentLookupGuid = extensionMediaInfo.Parent.Value;
            if (!mbmsByOldGuid.ContainsKey(parentLookupGuid)) return null;

            return mbmsByOldGuid[parentLookupGuid];
        }

        /// <summary>
        /// The specific catch clauses come before the general one, so these two exception types are
        /// rethrown with their original stack. Everything else goes to the callback, and an
        /// exception thrown by the callback itself propagates. Work that toExecute finished before
        /// failing is not undone.
        /// </summary>
        private static void ExecuteAndShieldSemanticExceptions(
            Action toExecute, 
            Action<Exception> onNonWcfException)
        {
            try
            {
                toExecute();
            }
            catch (TimeoutException)
            {
                throw; // Pass this up to CaseImportManager
            }
            catch (System.ServiceModel.CommunicationException)
            {
                throw; // This as well
            }
            catch (Exception ex)
            {
                // Then handle the rest
                onNonWcfException(ex);
            }
        }

        /// <summary>
        /// View boxes whose image GUID is missing from the map are dropped rather than failing the
        /// whole viewset.
        /// </summary>
        private static VelnoLin.Data.Dto.Viewsets.ViewsetDto Convert(ViewsetImportInfo viewsetImportInfo, IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid)
        {
            var viewBoxes = viewsetImportInfo.ViewBoxes
                .Where(info => mbmsByOldGuid.ContainsKey(info.AssociatedImageGuid))
                .Select(info => Convert(info, mbmsByOldGuid[info.AssociatedImageGuid].Guid))
                .ToList();

            return new VelnoLin.Data.Dto.Viewsets.ViewsetDto
            {
                AssociatedMediaDescriptorName =
                    viewsetImportInfo.AssociatedMediaDescriptorName,
                TotalSize =
                    Convert(viewsetImportInfo),
                ViewBoxes =
                    viewBoxes
            };
        }


        // ====================================================================

        private IOrderModel DoImportOrder(OrderImportInfoExtended currentOrder, Guid? parentGuid, IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid, IReadOnlyDictionary<string, IMediaBaseDescriptorModel> descriptorModels)
        {
            // A missing descriptor name is replaced by "Image", which ImportExtendedOrdersSafe
            // always adds to the dictionary.
            var logicalName = currentOrder.MediaBaseDescriptorLogicalName;

            if (!descriptorModels.ContainsKey(logicalName))
            {
                _logger.Warn($"Failed to find descriptor of import order with GUID {currentOrder.Guid}. Descriptor '{logicalName}' missing. Using default image descriptor.");
                logicalName = "Image";
            }

            // Stays null when creation fails, which callers use to skip linking children.
            IOrderModel order = null;

            ExecuteAndShieldSemanticExceptions(
                () =>
                {
                    // A missing media key throws inside the shield and is logged as a failed
                    // order.
                    var mediaBaseModel = mbmsByOldGuid[((OrderImportInfo)currentOrder).AssociatedMedia];

                    order = _factories.CreateOrderModel(currentOrder, parentGuid, descriptorModels[logicalName], mediaBaseModel);
                    ((INewMediaBaseModel)mediaBaseModel).SetOrder(order);
                },
                ex => _logger.Warn($"Failed to import order {currentOrder}", ex));

            return order;
        }

        /// <summary>
        /// Each descriptor is read or created on its own, so one failure removes only that name
        /// from the result. A duplicate LogicalName makes Add throw, which is logged, and the first
        /// entry is kept.
        /// </summary>
        private Dictionary<string, IMediaBaseDescriptorModel> EnsureDescriptorsOrFilterSafe(IEnumerable<MediaDescriptorImportInfo> extensionDescriptors)
        {
            var importDescriptorsForExtensionMedia = new Dictionary<string, IMediaBaseDescriptorModel>();

            foreach (var descriptor in extensionDescriptors)
            {
                ExecuteAndShieldSemanticExceptions(
                    () =>
                    {
                        var descriptorModel = _factories.GetOrCreateDesciptor(
                            descriptor);

                        importDescriptorsForExtensionMedia.Add(descriptor.LogicalName, descriptorModel);
                    },
                    ex =>
                    {
                        var errorText = $"Failed to insert or read descriptor {descriptor.LogicalName}";
                        _logger.Warn(errorText, ex);
                    }
                );
            }

            return importDescriptorsForExtensionMedia;
        }

        /// <summary>
        /// The caller has already checked that the parent exists and the descriptor was resolved.
        /// </summary>
        private void ImportSingleExtensionMediaSafe(
            ExtensionMediaImportInfo extensionMediaInfo,
            IMediaBaseDescriptorModel mediaBaseDescriptorModel,
            IMediaBaseModel parentNode,
            DateTime sharedNow)
        {
            // Uses the same new GUID that GetEffectiveChunkPath maps old chunk paths to, or keeps
            // the old GUID when no new one was assigned.
            var effectiveGuid = extensionMediaInfo.NewGuid ?? extensionMediaInfo.Guid;

            // Root node and patient come from the parent, so the medium joins the parent's tree
            // and patient.
            var mediaDto = new MediaBaseDto
            {
                Guid = effectiveGuid,
                RootNode = parentNode.RootNode.Guid,
                Parent = parentNode.Guid,
                PatientKey = parentNode.RootNode.Patient.Key,

                Descriptor = ((IMediaBaseDescriptorModelInternal)mediaBaseDescriptorModel).MediaBaseDescriptor,
                Name = extensionMediaInfo.Name,

                CreationTimeStamp = extensionMediaInfo.CreationTimeStamp,
                InsertionTimeStamp = sharedNow,
                LatestUseDateTime = sharedNow,
                FileType = extensionMediaInfo.FileType
            };

            // The first Save returns the stored DTO that GetVirtualPath needs. The second Save
            // persists FilePath and PreviewFilePath after the content has been written.
            ExecuteAndShieldSemanticExceptions(
                () =>
                {
                    // first save to DB and get new filepath
                    var saveDto = (MediaBaseDto)_mediaBaseDataService.Save(mediaDto);

                    // The stored file keeps the original file's extension. The preview below gets
                    // the same virtual path with its own extension, plus a suffix if that would
                    // match the main file's path.
                    saveDto.FilePath = _chunkService.GetVirtualPath(saveDto) + Path.GetExtension(extensionMediaInfo.OriginalFilePath);

                    // second save the chunks
                    using (var chunkStream = new MemoryStream(extensionMediaInfo.FileContent))
                    {
                        // Writes the main file content under the path just computed.
                        _chunkService.SaveChunk(new StorageInfo(saveDto.FilePath, chunkStream));
                    }

                    // some media don't have a preview
                    if (!string.IsNullOrEmpty(extensionMediaInfo.OriginalPreviewFilePath))
                    {
                        // Preview content is written only when an original preview path was given.
                        saveDto.PreviewFilePath = _chunkService.GetVirtualPath(saveDto) + Path.GetExtension(extensionMediaInfo.OriginalPreviewFilePath);
                        // Example: a ".jpg" file and a ".JPG" preview both produce "<virtual>.jpg"
                        // under this case-insensitive check, so the preview becomes
                        // "<virtual>_preview.JPG".
                        if (string.Equals(saveDto.PreviewFilePath, saveDto.FilePath, StringComparison.OrdinalIgnoreCase))
                        {
                            saveDto.PreviewFilePath = _chunkService.GetVirtualPath(saveDto) + "_preview" + Path.GetExtension(extensionMediaInfo.OriginalPreviewFilePath);
                        }
                        // The preview bytes are written through Save rather than SaveChunk with a
                        // stream.
                        _chunkService.Save(saveDto.PreviewFilePath, extensionMediaInfo.PreviewFileContent);
                    }

                    // wrap things up and finish transaction
                    _mediaBaseDataService.Save(saveDto);
                },
                ex => _logger.Warn($"Failed to import extension media GUID/LogicalName {effectiveGuid}/{mediaDto.Descriptor.LogicalName}", ex)
            );
        }
    }
}
