#pragma warning disable

using ProtoBuf.Meta;
using System;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Services.Contracts;
using ProtoBuf;

namespace VelnoLin.Data.Serialization.Protobuf
{
    public sealed partial class OwsTypeModel : TypeModel
    {
        /// <summary>
        /// Maps sort directions to fixed wire numbers: Ascending 1, Descending 2, None 3. These
        /// numbers are part of the wire format, so they must match Read below and must not be
        /// renumbered.
        /// </summary>
        private static void Write(QueryOrderType o, object @as)
        {
            WriteFieldHeader(1, WireType.Variant, @as);
            if (o == QueryOrderType.Ascending)
            {
                ProtoWriter.WriteInt32(1, (ProtoWriter)@as);
            }
            else if (o == QueryOrderType.Descending)
            {
                ProtoWriter.WriteInt32(2, (ProtoWriter)@as);
            }
            else if (o == QueryOrderType.None)
            {
                WriteInt32(3, @as);
            }
            else
            {
                // Any value outside the three known directions, such as a cast integer, cannot be
                // written and throws.
                ThrowEnumWriteException(@as, (object)o);
            }
        }

        /// <summary>
        /// Reverses Write: wire 2 gives Descending, and any number other than 1, 2 or 3 throws
        /// rather than producing an undefined direction.
        /// </summary>
        private static QueryOrderType Read(QueryOrderType o, object @as)
        {
            QueryOrderType result = default(QueryOrderType);
            int wireValue = ReadInt322(@as);
            if (wireValue == 1)
            {
                result = QueryOrderType.Ascending;
            }
            else if (wireValue == 2)
            {
                result = QueryOrderType.Descending;
            }
            else if (wireValue == 3)
            {
                result = QueryOrderType.None;
            }
            else
            {
                ThrowReaderEnumException(@as, typeof(QueryOrderType), wireValue);
            }
            return result;
        }

        /// <summary>
        /// The path is written only when non-null, so a null path produces an empty message.
        /// </summary>
        private static void WriteNestedObject(object o, object @as)
        {
            object imagePath = GetPatientImagePath(o);
            if (imagePath != null)
            {
                WriteFieldHeader(1, WireType.String, @as);
                WriteString(imagePath, @as);
            }
        }

        /// <summary>
        /// Reads until the field header returns 0, which marks the end of the sub-message. Unknown
        /// fields are skipped so that newer writers stay readable.
        /// </summary>
        private static PatientImagePathInfoDto ReadPatientImagePathInfo(object o, object @as)
        {
            int fieldNumber;
            while ((fieldNumber = ((ProtoReader)@as).ReadFieldHeader()) > 0)
            {
                if (fieldNumber == 1)
                {
                    // The object is created lazily, without running a constructor, and registered
                    // with the reader before any data is set so that references can resolve to it.
                    if (o == null)
                    {
                        PatientImagePathInfoDto created = (PatientImagePathInfoDto)CreateUninitializedObject(typeof(PatientImagePathInfoDto));
                        NoteReaderObject((object)created, @as);
                        o = created;
                    }
                    string imagePath = ((ProtoReader)@as).ReadString();
                    if (imagePath != null)
                    {
                        SetPatientImagePath(o, (object)imagePath);
                    }
                }
                else
                {
                    if (o == null)
                    {
                        PatientImagePathInfoDto created = (PatientImagePathInfoDto)BclHelpers.GetUninitializedObject(typeof(PatientImagePathInfoDto));
                        NoteReaderObject((object)created, @as);
                        o = created;
                    }
                    SkipReaderField(@as);
                }
            }
            // An empty message still yields an instance, never null, with the path left unset.
            if (o == null)
            {
                PatientImagePathInfoDto created = (PatientImagePathInfoDto)CreateUninitializedObject(typeof(PatientImagePathInfoDto));
                NoteReaderObject((object)created, @as);
                o = created;
            }
            return (PatientImagePathInfoDto)o;
        }

        /// <summary>
        /// Writes the derived-kind payload first as a length-prefixed sub-message under its own
        /// field (501 to 509), then the shared base fields 1 to 5 in the outer message. A reader
        /// must recognise the same field numbers to rebuild the right kind.
        /// </summary>
        private static void WriteDtoPolymorphic(object o, object @as)
        {
            SubItemToken by;
            // Order matters: each kind is tested with "is", so a type deriving from one listed
            // earlier would be written under the earlier field. More derived kinds must be checked
            // before their bases.
            if (o is HardwareComponentDto)
            {
                WriteFieldHeader(501, WireType.String, @as);
                by = ProtoWriter.StartSubItem((object)null, (ProtoWriter)@as);
                ForwardWriteHardwareComponent(o, @as);
                ProtoWriter.EndSubItem(by, (ProtoWriter)@as);
            }
            else if (o is HardwareComponentSlimDto)
            {
                ProtoWriter.WriteFieldHeader(502, WireType.String, (ProtoWriter)@as);
                by = ProtoWriter.StartSubItem((object)null, (ProtoWriter)@as);
                ForwardWriteHardwareComponentSlim(o, @as);
                EndWriterSubItem(by, @as);
            }
            else if (o is DeviceDto)
            {
                ProtoWriter.WriteFieldHeader(503, WireType.String, (ProtoWriter)@as);
                by = StartWriterSubItem((object)null, @as);
                ForwardWriteDevice(o, @as);
                EndWriterSubItem(by, @as);
            }
            else if (o is HardwareSetDto)
            {
                ProtoWriter.WriteFieldHeader(504, WireType.String, (ProtoWriter)@as);
                by = StartWriterSubItem((object)null, @as);
                ForwardSerializeHardwareSetDto(o, @as);
                EndWriterSubItem(by, @as);
            }
            else if (o is DeviceSlimDto)
            {
                WriteFieldHeader(505, WireType.String, @as);
                by = StartWriterSubItem((object)null, @as);
                WriteDeviceSlimDto(o, @as);
                EndWriterSubItem(by, @as);
            }
            else if (o is HardwareSetSlimDto)
            {
                ProtoWriter.WriteFieldHeader(506, WireType.String, (ProtoWriter)@as);
                by = StartWriterSubItem((object)null, @as);
                ForwardSerializeHardwareSetSlimDto(o, @as);
                EndWriterSubItem(by, @as);
            }
            else if (o is QualityCheckSlimDto)
            {
                ProtoWriter.WriteFieldHeader(507, WireType.String, (ProtoWriter)@as);
                by = StartWriterSubItem((object)null, @as);
                ForwardWriteQualityCheckSlimDto(o, @as);
                ProtoWriter.EndSubItem(by, (ProtoWriter)@as);
            }
            else if (o is QualityCheckStandardDto)
            {
                ProtoWriter.WriteFieldHeader(508, WireType.String, (ProtoWriter)@as);
                by = StartWriterSubItem((object)null, @as);
                WriteQualityCheckStandard(o, @as);
                EndWriterSubItem(by, @as);
            }
            else if (o is QualityCheckDto)
            {
                ProtoWriter.WriteFieldHeader(509, WireType.String, (ProtoWriter)@as);
                by = ProtoWriter.StartSubItem((object)null, (ProtoWriter)@as);
                ForwardWriteQualityCheck(o, @as);
                ProtoWriter.EndSubItem(by, (ProtoWriter)@as);
            }
            else if (o.GetType() != typeof(ActiveDtoStandardBase))
            {
                ThrowUnexpectedSubtype(typeof(ActiveDtoStandardBase), o.GetType());
            }

            // The shared fields are written for every accepted object, whatever kind it is.
            bool isActive = GetIsActive(o);
            WriteFieldHeader(1, WireType.Variant, @as);
            WriteBoolean(isActive, @as);

            Guid standardGuid = GetStandardGuid(o);
            WriteFieldHeader(2, WireType.String, @as);
            BclHelpers.WriteGuid(standardGuid, (ProtoWriter)@as);

            // These casts assume every ActiveDtoStandardBase derives from DtoStandardBase and
            // DtoBase. Passing any other object throws InvalidCastException.
            bool isDeleted = ((DtoStandardBase)o).IsDeleted;
            WriteFieldHeader(3, WireType.Variant, @as);
            WriteBoolean(isDeleted, @as);

            DateTime? deletionDate = ((DtoStandardBase)o).DeletionDate;
            // Field 4 is omitted when there is no deletion date, so a reader that sees no field 4
            // should leave the date null.
            if (deletionDate.HasValue)
            {
                DateTime deletionDateValue = deletionDate.GetValueOrDefault();
                WriteFieldHeader(4, WireType.String, @as);
                WriteDateTime(deletionDateValue, @as);
            }

            int key = ((DtoBase)o).Key;
            WriteFieldHeader(5, WireType.Variant, @as);
            WriteInt32(key, @as);
        }
    }
}
