/*
 * Wraps one generic import payload: the constructor deserializes the XML metadata into a
 * GenericImExportData object, keeping only one media base model per Guid, and hands the file
 * contents and chunks to a BufferImport. The query methods filter the deserialized lists by Guid,
 * parent, root or logical name and turn the matches into import-info objects. Along the way they
 * pull icons, raster pixels, extension media content and chunks from the buffer.
 * GetDescriptorImportInfo builds descriptor info on its own and is also called when building
 * extension media and order infos. Both fields are set only in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.IO;
using System.Xml.Serialization;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace Evvovik.MediaImExport.GenericImExport
{
    public class ImportDataSource
    {
        /// <summary>
        /// Deserialized metadata; after construction its MediaBaseModels list has no two entries
        /// with the same Guid.
        /// </summary>
        private readonly GenericImExportData _genericImExportData;
        /// <summary>
        /// Binary side of the payload, used for icons, raster images, extension media files and
        /// chunks.
        /// </summary>
        private readonly BufferImport _bufferImport;

        public ImportDataSource(GenericImportDto dto)
        {
            // Deserialization runs first, so a failure stops construction before the buffer is
            // built.
            _genericImExportData = Deserialize(dto.MedicalDataXml);
            _bufferImport = new BufferImport(dto.FileContents, dto.Chunks);
            // Equal XML strings give equal hash codes within one process, so callers can compare
            // payloads cheaply, but different strings can still collide.
            MedicalDataXmlHashCode = dto.MedicalDataXml.GetHashCode();
        }

        public int MedicalDataXmlHashCode { get; }

        #region AcquisitionInfoPatches

        /// <summary>
        /// Tries to get a <see cref="AcquisitionInfoPatchImportInfo"/> for a media guid(is not mandatory, patches not supported)
        /// </summary>
        public AcquisitionInfoPatchImportInfo TryGetAcquisitionInfoPatchImportInfo(Guid mediaGuid)
        {
            // SingleOrDefault gives null when no patch matches and throws
            // InvalidOperationException when two patches share the Guid.
            var patch = _genericImExportData.AcquisitionInfoPatches.SingleOrDefault(patchImExport => patchImExport.Guid == mediaGuid);

            if (patch == null)
                return null;

            // Resolves to the instance overload taking AcquisitionInfoPatchImExport, which also
            // reads the unfiltered raster pixels from the buffer.
            return Convert(patch);
        }

        #endregion

        #region MediaBaseModel

        public VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts.MediaBaseModelImExport TryGetMbmImExport(Guid guid)
        {
            // Duplicates by Guid were removed during deserialization, so this lookup returns null
            // or the single match and cannot throw for repeated Guids.
            return _genericImExportData.MediaBaseModels.SingleOrDefault(mediaBaseModelImExport => mediaBaseModelImExport.Guid == guid);
        }

        public IEnumerable<MediaBaseModelImExport> TryGetMbmPyParent(Guid parentGuid)
        {
            // The query is deferred and runs against the list each time it is enumerated; models
            // without a Parent never match.
            return _genericImExportData.MediaBaseModels.Where(mediaBaseModelImExport =>
            {
                if (mediaBaseModelImExport.Parent.HasValue)
                    return mediaBaseModelImExport.Parent.Value == parentGuid;

                return false;
            });
        }

        public IEnumerable<MediaBaseModelImExport> TryGetMbmByRoot(Guid rootGuid)
        {
            // Deferred like the parent query; only models whose Root equals the given Guid are
            // yielded.
            return _genericImExportData.MediaBaseModels.Where(mediaBaseModelImExport => mediaBaseModelImExport.Root == rootGuid);
        }

        #endregion

        #region ExtensionMediaBaseModel

        public IReadOnlyCollection<ExtensionMediaImportInfo> GetExtensionMediaInfosForParent(Guid parentGuid)
        {
            // Unlike the media base model queries, this materializes a list, so CreateInfo runs at
            // once for each match and loads file, preview and descriptor data for every one of
            // them.
            return _genericImExportData.ExtensionMediaBaseModels.Where(extensionMediaBaseModelImExport =>
            {
                if (extensionMediaBaseModelImExport.Parent.HasValue)
                    return extensionMediaBaseModelImExport.Parent.Value == parentGuid;

                return false;
            }).Select(CreateInfo).ToList();
        }

        #endregion

        #region Findings

        public IReadOnlyCollection<FindingImportInfo> GetFindingImportInfos(Guid mediaBaseModelGuid)
        {
            // Each matching finding goes through CreateInfo, which needs exactly one user with the
            // finding's ResponsibleDoctor Guid, or the whole call throws.
            return _genericImExportData.Findings.Where(findingImExport => findingImExport.AssociatedMedia == mediaBaseModelGuid).Select(CreateInfo).ToList();
        }

        #endregion

        #region Viewsets

        public IReadOnlyCollection<ViewsetImportInfo> GetViewsetImportInfos(Guid mediaBaseModelGuid)
        {
            // Viewsets are linked to a media base model through FmxScanGuid, not through an
            // AssociatedMedia field.
            return _genericImExportData.Viewsets.Where(viewsetImExport => viewsetImExport.FmxScanGuid == mediaBaseModelGuid).Select(CreateInfo).ToList();
        }

        private static ViewsetImportInfo CreateInfo(ViewsetImExport viewsetDto)
        {
            // Every viewset gets the same descriptor name "Viewset", whatever the source data
            // holds.
            return new ViewsetImportInfo()
            {
                AssociatedMediaDescriptorName = "Viewset",
                TotalSize = Convert(viewsetDto.TotalSize),
                ViewBoxes = viewsetDto.ViewBoxes.Select(Convert).ToList(),
                FmxScanGuid = viewsetDto.FmxScanGuid
            };
        }

        private static ViewsetSizeImportInfo Convert(ViewsetSizeImExport viewsetSizeDto)
        {
            return new ViewsetSizeImportInfo()
            {
                Height = viewsetSizeDto.Height,
                Width = viewsetSizeDto.Width
            };
        }

        private static ViewboxImportInfo Convert(ViewboxImExport viewsetboxDto)
        {
            return new ViewboxImportInfo()
            {
                AnatomicRegion = viewsetboxDto.AnatomicRegion,
                AssociatedImageGuid = viewsetboxDto.AssociatedImageGuid,
                Frame = Convert(viewsetboxDto.Frame),
                MediaDescriptorLogicalName = viewsetboxDto.MediaDescriptorLogicalName,
                OrderPosition = viewsetboxDto.OrderPosition,
                SensorRotation = viewsetboxDto.SensorRotation
            };
        }

        private static ViewboxRectImportInfo Convert(ViewboxRectImExport viewboxRectDto)
        {
            return new ViewboxRectImportInfo()
            {
                Height = viewboxRectDto.Height,
                Width = viewboxRectDto.Width,
                X = viewboxRectDto.X,
                Y = viewboxRectDto.Y,
            };
        }

        #endregion

        #region Descriptor

        /// <summary>
        /// Returns null unless the descriptor, its icon and at least one localization all exist;
        /// for example a descriptor with localizations but no icon in the buffer yields null.
        /// </summary>
        public MediaDescriptorImportInfo? GetDescriptorImportInfo(string descriptorLogicalName)
        {
            // Throws if two descriptors share the same logical name.
            var descriptor = _genericImExportData.MediaDescriptors.SingleOrDefault(imExport => imExport.LogicalName == descriptorLogicalName);
            // The icon is fetched before the null checks, so the buffer is queried even when no
            // descriptor matches.
            var icon = _bufferImport.TryGetDescriptorIcon(descriptorLogicalName);

            if (icon == null || descriptor == null|| !descriptor.DescriptorLocalizations.Any())
                return null;

            // This projection is deferred and is only run by the ToArray call in the initializer
            // below.
            var descriptorLocalizationConverted = descriptor.DescriptorLocalizations.Select(mediaDescriptorLocalizationImExport => 
            new MediaDescriptorLocalizationImportInfo()
            {
                CultureCode = mediaDescriptorLocalizationImExport.CultureCode,
                VerboseName = mediaDescriptorLocalizationImExport.VerboseName,
                ShortName = mediaDescriptorLocalizationImExport.ShortName,
            });

            return new MediaDescriptorImportInfo()
            {
                LogicalName = descriptor.LogicalName,
                Category = descriptor.Category,
                Classification = descriptor.Classification,
                DefaultAnatomicRegions = descriptor.DefaultAnatomicRegions,
                IsDisplayable = descriptor.IsDisplayable,
                IsXRay = descriptor.IsXRay,
                ClassicTakeType = descriptor.ClassicTakeType,
                DescriptorLocalizations = descriptorLocalizationConverted.ToArray(),
                Icon = icon
            };
        }

        #endregion

        #region Order

        public OrderImportInfoExtended TryGetOrderImportInfoByMedia(Guid mediaBaseModelGuid)
        {
            // Throws if more than one order references the same media, and returns null if none
            // does.
            var order = _genericImExportData.Orders.SingleOrDefault(orderImExport => orderImExport.AssociatedMedia == mediaBaseModelGuid);

            if (order == null)
                return null;

            return CreateInfo(order);
        }

        public OrderImportInfoExtended TryGetOrderImportInfoByOrder(Guid orderGuid)
        {
            // Orders are matched by their own Guid here, rather than by the associated media.
            var order = _genericImExportData.Orders.SingleOrDefault(orderImExport => orderImExport.Guid == orderGuid);

            if (order == null)
                return null;

            return CreateInfo(order);
        }

        #endregion

        public Dictionary<string, Stream> GetChunksForGuid(Guid targetGuid)
        {
            return _bufferImport.GetChunksForGuid(targetGuid);
        }

        /// <summary>
        /// Removes duplicate entries from <see cref="GenericImExportData.MediaBaseModels"/>
        /// </summary>
        private static GenericImExportData EliminateDuplicateModels(object genericImExportData)
        {
            // Deserialize passes a value it has already cast, so the only input that fails this
            // test is null, which is returned unchanged.
            if (!(genericImExportData is GenericImExportData data)) return (GenericImExportData) genericImExportData;

            // Keeps one model per Guid; for Guids A, B, A the list becomes A, B, with the first A
            // kept.
            data.MediaBaseModels = data.MediaBaseModels.DistinctBy(it => it.Guid).ToList();

            return data;
        }

        private static GenericImExportData Deserialize(string value)
        {
            using (var reader = new StringReader(value))
            {
                try
                {
                    // The result is cast straight to GenericImExportData, so the XML root has to
                    // map to that type.
                    var result = (GenericImExportData)new XmlSerializer(typeof(GenericImExportData)).Deserialize(reader);
                    // Removing duplicates here is what lets the Guid lookups on MediaBaseModels
                    // use SingleOrDefault without tripping over repeated entries.
                    result = EliminateDuplicateModels(result);
                    return result;
                }
                catch (Exception ex)
                {
                    // Every failure is rethrown as OwsInvalidDataException with the original as
                    // inner exception, so callers deal with one exception type. This includes a
                    // null value and malformed XML.
                    throw new OwsInvalidDataException("The given data cannot be serialized", ex);
                }
            }
        }

        /// <summary>
        /// Takes object, so anything other than a RasterImageHeaderImExport, including null,
        /// produces a null header.
        /// </summary>
        private static RasterImageHeader Convert(object header)
        {
            if (header is RasterImageHeaderImExport rasterImageHeaderImExport)
            {
                object pixelFormat;
                try
                {
                    // ConvertFromString parses the stored pixel format name; a missing or unknown
                    // name throws and is caught below.
                    pixelFormat = new PixelFormatConverter().ConvertFromString(rasterImageHeaderImExport.PixelFormat);
                }
                catch
                {
                    // there are media WITHOUT PixelFormat
                    pixelFormat = null;
                }

                // With no pixel format no header can be built, so the patch is returned with a
                // null Header.
                if (pixelFormat == null)
                {
                    return null;
                }

                return new RasterImageHeader(rasterImageHeaderImExport.PixelWidth, rasterImageHeaderImExport.PixelHeight, 
                    (PixelFormat)pixelFormat,
                    rasterImageHeaderImExport.PhysicalPixelSizeX, 
                    rasterImageHeaderImExport.PhysicalPixelSizeY, rasterImageHeaderImExport.Stride);
            }

            return null;
        }
        /// <summary>
        /// UserImportInfo is a value type here, so null is expressed through the nullable wrapper;
        /// a null user entry maps to null.
        /// </summary>
        private static UserImportInfo? ConvertSafe(UserImExport doctorDto)
        {
            if(doctorDto == null)
                return null;

            return new UserImportInfo()
            {
                Degree = doctorDto.Degree,
                FirstName = doctorDto.FirstName,
                LastName = doctorDto.LastName
            };
        }

        private AcquisitionInfoPatchImportInfo Convert(AcquisitionInfoPatchImExport patch)
        {
            // The buffer result is cast to byte[]; a null result stays null, so Pixels may be
            // null.
            var rasterImage = (byte[]) _bufferImport.TryGetUnfilteredRasterImage(patch.Guid);

            return new AcquisitionInfoPatchImportInfo()
            {
                AffectedMediaGuid = patch.Guid,
                OrientationMarkersBurnedIn = patch.OrientationMarkersBurnedIn,
                Header = Convert(patch.Header),
                Pixels = rasterImage
            };
        }

        /// <summary>
        /// File and preview contents are looked up in the buffer by their file paths, not by the
        /// media Guid.
        /// </summary>
        private ExtensionMediaImportInfo CreateInfo(ExtensionMediaBaseModelImExport mediaImExport)
        {
            return new ExtensionMediaImportInfo()
            {
                Guid = mediaImExport.Guid,
                Parent = mediaImExport.Parent,
                DescriptorLogicalName = mediaImExport.DescriptorLogicalName,
                DescriptorInfo = GetDescriptorImportInfo(mediaImExport.DescriptorLogicalName),
                Name = mediaImExport.Name,
                CreationTimeStamp = mediaImExport.CreationTimeStamp,
                OriginalFilePath = mediaImExport.FilePath,
                OriginalPreviewFilePath = mediaImExport.PreviewFilePath,
                FileContent = _bufferImport.TryGetMediaForExtensionMedia(mediaImExport.FilePath),
                PreviewFileContent = _bufferImport.TryGetPreviewForExtensionMedia(mediaImExport.PreviewFilePath),
                FileType = mediaImExport.FileType
            };
        }

        private FindingImportInfo CreateInfo(FindingImExport findingDto)
        {
            // Single throws when the responsible doctor is missing from Users or listed twice,
            // unlike the order path, which tolerates missing users.
            var responsibleDoctorDto = _genericImExportData.Users.Single(user => user.Guid == findingDto.ResponsibleDoctor);
            var info = new FindingImportInfo()
            {
                AssociatedMedia = findingDto.AssociatedMedia,
                Description = findingDto.Description,
                CreationTimeStamp = findingDto.CreationTimeStamp,
                AnatomicRegions = findingDto.AnatomicRegions
                
            };
            var responsibleDoctor = ConvertSafe(responsibleDoctorDto);

            // ResponsibleDoctor is only assigned when a value was produced; otherwise it keeps its
            // default.
            if (responsibleDoctor != null)
                info.ResponsibleDoctor = responsibleDoctor.Value;

            return info;
        }

        private OrderImportInfoExtended CreateInfo(OrderImExport order)
        {
            // SingleOrDefault lets an order reference a user that is not in the payload, which
            // ConvertSafe turns into a null doctor or technician.
            var indicatingDoctorDto = _genericImExportData.Users.SingleOrDefault(user => user.Guid == order.IndicatingDoctor);
            var radiologyTechDto = _genericImExportData.Users.SingleOrDefault(user => user.Guid == order.RadiologyTech);

            return new OrderImportInfoExtended()
            {
                Guid = order.Guid,
                ParentGuid = order.ParentGuid,
                CreationTimeStamp = order.CreationTimeStamp,
                MediaBaseDescriptorLogicalName = order.MediaDescriptorLogicalName,
                DescriptorInfo = GetDescriptorImportInfo(order.MediaDescriptorLogicalName),
                AnatomicRegions = order.AnatomicRegions,
                Reason = order.Reason,
                IndicatingDoctor = ConvertSafe(indicatingDoctorDto),
                RadiologyTech = ConvertSafe(radiologyTechDto),
                PatientLastName = order.PatientLastName,
                IsPatientPregnant = order.IsPatientPregnant,
                WeekOfPregnancy = order.WeekOfPregnancy,
                AssociatedMedia = order.AssociatedMedia
            };
        }
    }
}
