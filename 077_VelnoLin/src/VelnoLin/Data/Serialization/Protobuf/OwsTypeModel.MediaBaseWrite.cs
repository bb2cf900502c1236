namespace VelnoLin.Data.Serialization.Protobuf {
    using ProtoBuf;
    using ProtoBuf.Meta;
    using System;
    using VelnoLin.Data.Dto;
    using VelnoLin.Data.Dto.Base;
    using VelnoLin.Data.Dto.Media;


    public sealed partial class OwsTypeModel : TypeModel {
        /// <summary>
        /// Writes one MediaBaseDto as protobuf fields 1 to 34, in ascending field order. Field
        /// numbers and wire types form the stored format, so changing either breaks reading of data
        /// already written.
        /// </summary>
        private static void WriteMediaBaseDto(object value, object dest) {
            // Only the exact MediaBaseDto type is accepted; a derived instance throws here instead
            // of being written without its extra fields.
            if ((object)value.GetType() != (object)GetTypeFromHandle(typeof(MediaBaseDto).TypeHandle)) {
                ThrowUnexpectedSubtype(GetTypeFromHandle(typeof(MediaBaseDto).TypeHandle), value.GetType());
            }
            MediaBaseDto dto = (MediaBaseDto)value;

            // Reference fields are written only when not null. A null value leaves the field out,
            // so a reader sees the type's default, not an explicit null.
            object anatomicRegions = GetMediaAnatomicRegions(value);
            if (anatomicRegions != null) {
                WriteFieldHeader(1, WireType.String, dest);
                WriteString(anatomicRegions, dest);
            }

            // Non-nullable values such as booleans, ints, Guids and the creation and insertion
            // timestamps are always written, even when they hold default values.
            bool isChoosable = GetMediaIsChoosable(value);
            WriteFieldHeader(2, WireType.Variant, dest);
            WriteBoolean(isChoosable, dest);

            // DateTime values are written length-delimited because they are encoded as a nested
            // message, not as a plain number.
            DateTime creationTimeStamp = GetMediaCreationTimeStamp(value);
            WriteFieldHeader(3, WireType.String, dest);
            WriteDateTime(creationTimeStamp, dest);

            DateTime insertionTimeStamp = GetMediaInsertionTimeStamp(value);
            WriteFieldHeader(4, WireType.String, dest);
            WriteDateTime(insertionTimeStamp, dest);

            string filePath = dto.FilePath;
            if (filePath != null) {
                WriteFieldHeader(5, WireType.String, dest);
                WriteString((object)filePath, dest);
            }

            string fileType = dto.FileType;
            if (fileType != null) {
                WriteFieldHeader(6, WireType.String, dest);
                WriteString((object)fileType, dest);
            }

            object importHash = GetMediaImportHash(value);
            if (importHash != null) {
                ProtoWriter.WriteFieldHeader(7, WireType.String, (ProtoWriter)dest);
                WriteString(importHash, dest);
            }

            object compositeRoot = GetMediaCompositeRoot(value);
            if (compositeRoot != null) {
                WriteFieldHeader(8, WireType.String, dest);
                ProtoWriter.WriteString((string)compositeRoot, (ProtoWriter)dest);
            }

            int lastMacroId = GetMediaLastMacroId(value);
            ProtoWriter.WriteFieldHeader(9, WireType.Variant, (ProtoWriter)dest);
            ProtoWriter.WriteInt32(lastMacroId, (ProtoWriter)dest);

            // For nullable values, only the HasValue check decides whether the field is written.
            // GetValueOrDefault is never reached when the value is absent.
            DateTime? latestUse = dto.LatestUseDateTime;
            if (latestUse.HasValue) {
                WriteFieldHeader(10, WireType.String, dest);
                BclHelpers.WriteDateTime(latestUse.GetValueOrDefault(), (ProtoWriter)dest);
            }

            object name = GetMediaName(value);
            if (name != null) {
                WriteFieldHeader(11, WireType.String, dest);
                WriteString(name, dest);
            }

            object descriptor = GetMediaDescriptor(value);
            if (descriptor != null) {
                WriteFieldHeader(12, WireType.String, dest);
                // The descriptor is written as a nested length-prefixed message; the token from
                // StartWriterSubItem must be passed to EndSubItem, or the length prefix for field
                // 12 stays unresolved.
                SubItemToken token = StartWriterSubItem(descriptor, dest);
                ForwardWriteDtoBase(descriptor, dest);
                ProtoWriter.EndSubItem(token, (ProtoWriter)dest);
            }

            object previewFilePath = GetMediaPreviewFilePath(value);
            if (previewFilePath != null) {
                WriteFieldHeader(13, WireType.String, dest);
                WriteString(previewFilePath, dest);
            }

            // A patient key of zero is still written when present. Only a missing key is left out.
            int? patientKey = dto.PatientKey;
            if (patientKey.HasValue) {
                WriteFieldHeader(14, WireType.Variant, dest);
                WriteInt32(patientKey.GetValueOrDefault(), dest);
            }

            // Guids use the String wire type because each one is written as a small nested
            // message.
            Guid rootNode = GetMediaRootNode(value);
            WriteFieldHeader(15, WireType.String, dest);
            WriteGuid(rootNode, dest);

            // A null Parent leaves out field 16, while a parent set to Guid.Empty is still
            // written.
            Guid? parent = dto.Parent;
            if (parent.HasValue) {
                WriteFieldHeader(16, WireType.String, dest);
                WriteGuid(parent.GetValueOrDefault(), dest);
            }

            int? orderId = dto.OrderId;
            if (orderId.HasValue) {
                WriteFieldHeader(17, WireType.Variant, dest);
                WriteInt32(orderId.GetValueOrDefault(), dest);
            }

            bool isInitial = dto.IsInitial;
            ProtoWriter.WriteFieldHeader(18, WireType.Variant, (ProtoWriter)dest);
            WriteBoolean(isInitial, dest);

            DateTime? outsourcedDate = dto.OutsourcedDate;
            if (outsourcedDate.HasValue) {
                WriteFieldHeader(19, WireType.String, dest);
                WriteDateTime(outsourcedDate.GetValueOrDefault(), dest);
            }

            DateTime? insourcedDate = dto.InsourcedDate;
            if (insourcedDate.HasValue) {
                WriteFieldHeader(20, WireType.String, dest);
                BclHelpers.WriteDateTime(insourcedDate.GetValueOrDefault(), (ProtoWriter)dest);
            }

            object outsourcingType = GetMediaOutsourcingType(value);
            if (outsourcingType != null) {
                WriteFieldHeader(21, WireType.String, dest);
                WriteString(outsourcingType, dest);
            }

            object outsourcingVolume = GetMediaOutsourcingVolume(value);
            if (outsourcingVolume != null) {
                ProtoWriter.WriteFieldHeader(22, WireType.String, (ProtoWriter)dest);
                WriteString(outsourcingVolume, dest);
            }

            object outsourcedFile = GetMediaOutsourcedFile(value);
            if (outsourcedFile != null) {
                ProtoWriter.WriteFieldHeader(23, WireType.String, (ProtoWriter)dest);
                WriteString(outsourcedFile, dest);
            }

            string outsourcedLocation = dto.OutsourcedLocation;
            if (outsourcedLocation != null) {
                ProtoWriter.WriteFieldHeader(24, WireType.String, (ProtoWriter)dest);
                ProtoWriter.WriteString(outsourcedLocation, (ProtoWriter)dest);
            }

            string vendor = dto.Vendor;
            if (vendor != null) {
                WriteFieldHeader(25, WireType.String, dest);
                WriteString((object)vendor, dest);
            }

            bool isHidden = dto.IsHidden;
            WriteFieldHeader(26, WireType.Variant, dest);
            WriteBoolean(isHidden, dest);

            bool? wasCreatedOnSite = dto.WasCreatedOnSite;
            if (wasCreatedOnSite.HasValue) {
                ProtoWriter.WriteFieldHeader(27, WireType.Variant, (ProtoWriter)dest);
                WriteBoolean(wasCreatedOnSite.GetValueOrDefault(), dest);
            }

            DateTime? mediaModified = dto.MediaModified;
            if (mediaModified.HasValue) {
                ProtoWriter.WriteFieldHeader(28, WireType.String, (ProtoWriter)dest);
                BclHelpers.WriteDateTime(mediaModified.GetValueOrDefault(), (ProtoWriter)dest);
            }

            MediaState state = GetMediaState(value);
            WriteFieldHeader(29, WireType.Variant, dest);
            // Only two enum values have a wire number: CanNotSynchronize goes out as 1 and Ready
            // as 2. Any other state throws after the field 29 header is already written, so the
            // message is left incomplete.
            if (state == MediaState.CanNotSynchronize) {
                ProtoWriter.WriteInt32(1, (ProtoWriter)dest);
            } else if (state == MediaState.Ready) {
                WriteInt32(2, dest);
            } else {
                ThrowEnumWriteException(dest, (object)state);
            }

            bool? isReimport = dto.IsReimport;
            if (isReimport.HasValue) {
                WriteFieldHeader(30, WireType.Variant, dest);
                WriteBoolean(isReimport.GetValueOrDefault(), dest);
            }

            // Fields 31 to 34 come from the standard base types: the standard Guid, the delete
            // flag, the deletion date and the key. They are written after the media fields, so
            // numbering here continues past 30.
            Guid standardGuid = GetStandardGuid(value);
            WriteFieldHeader(31, WireType.String, dest);
            WriteGuid(standardGuid, dest);

            bool isDeleted = GetIsDeleted(value);
            ProtoWriter.WriteFieldHeader(32, WireType.Variant, (ProtoWriter)dest);
            WriteBoolean(isDeleted, dest);

            // The deletion date is read through DtoStandardBase, and the key through DtoBase, so
            // MediaBaseDto must keep deriving from both for these casts to succeed.
            DateTime? deletionDate = ((DtoStandardBase)value).DeletionDate;
            if (deletionDate.HasValue) {
                WriteFieldHeader(33, WireType.String, dest);
                WriteDateTime(deletionDate.GetValueOrDefault(), dest);
            }

            int key = ((DtoBase)value).Key;
            WriteFieldHeader(34, WireType.Variant, dest);
            WriteInt32(key, dest);
        }
    }
}
