using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using ProtoBuf;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf
{
    public sealed partial class OwsTypeModel : TypeModel
    {
        /// <summary>
        /// Reads field headers until the reader reports no more fields, filling an existing
        /// instance or creating one on the first field; field numbers must match those used when
        /// writing.
        /// </summary>
        private static QualityCheckStandardDto DeserializeQualityCheckStandard(object instance, object reader)
        {
            int fieldNumber;
            while ((fieldNumber = ReadFieldHeader2(reader)) > 0)
            {
                switch (fieldNumber)
                {
                    case 1:
                        {
                            // Each branch creates the object lazily, so a message with no fields
                            // still yields an instance after the loop rather than null.
                            if (instance == null)
                            {
                                instance = (QualityCheckStandardDto)CreateUninitializedObject(typeof(QualityCheckStandardDto));
                                // Registering the new object with the reader right after creation
                                // lets later references within the same stream resolve to this
                                // instance.
                                NoteReaderObject(instance, reader);
                            }
                            string name = (string)ReadString2(reader);
                            // A null string leaves the name unset, so an absent value never
                            // overwrites what an existing instance already holds.
                            if (name != null)
                            {
                                SetQualityCheckStandardName(instance, name);
                            }
                            break;
                        }
                    case 2:
                        {
                            if (instance == null)
                            {
                                instance = (QualityCheckStandardDto)CreateUninitializedObject(typeof(QualityCheckStandardDto));
                                NoteReaderObject(instance, reader);
                            }
                            bool isActive = ReadBoolean2(reader);
                            SetIsActive(instance, isActive);
                            break;
                        }
                    case 3:
                        {
                            if (instance == null)
                            {
                                instance = (QualityCheckStandardDto)BclHelpers.GetUninitializedObject(typeof(QualityCheckStandardDto));
                                NoteReaderObject(instance, reader);
                            }
                            Guid standardGuid = ReadGuid(reader);
                            SetStandardGuid(instance, standardGuid);
                            break;
                        }
                    case 4:
                        {
                            if (instance == null)
                            {
                                instance = (QualityCheckStandardDto)CreateUninitializedObject(typeof(QualityCheckStandardDto));
                                ProtoReader.NoteObject(instance, (ProtoReader)reader);
                            }
                            bool isDeleted = ReadBoolean2(reader);
                            ((DtoStandardBase)instance).IsDeleted = isDeleted;
                            break;
                        }
                    case 5:
                        {
                            if (instance == null)
                            {
                                instance = (QualityCheckStandardDto)CreateUninitializedObject(typeof(QualityCheckStandardDto));
                                ProtoReader.NoteObject(instance, (ProtoReader)reader);
                            }
                            // Any value read here is wrapped as non-null; the deletion date stays
                            // null only when field 5 is absent from the message.
                            DateTime? deletionDate = new DateTime?(ReadDateTime(reader));
                            ((DtoStandardBase)instance).DeletionDate = deletionDate;
                            break;
                        }
                    case 6:
                        {
                            if (instance == null)
                            {
                                instance = (QualityCheckStandardDto)CreateUninitializedObject(typeof(QualityCheckStandardDto));
                                NoteReaderObject(instance, reader);
                            }
                            int key = ReadInt322(reader);
                            ((DtoBase)instance).Key = key;
                            break;
                        }
                    // Unknown field numbers are skipped rather than rejected, so messages from
                    // writers with extra fields still load.
                    default:
                        {
                            if (instance == null)
                            {
                                instance = (QualityCheckStandardDto)BclHelpers.GetUninitializedObject(typeof(QualityCheckStandardDto));
                                NoteReaderObject(instance, reader);
                            }
                            ((ProtoReader)reader).SkipField();
                            break;
                        }
                }
            }

            // Covers an empty message: the caller gets a fresh object with every member at its
            // uninitialized default.
            if (instance == null)
            {
                instance = (QualityCheckStandardDto)CreateUninitializedObject(typeof(QualityCheckStandardDto));
                NoteReaderObject(instance, reader);
            }
            return (QualityCheckStandardDto)instance;
        }

        /// <summary>
        /// Writes fields 1 to 19 in ascending order; nullable and reference members are omitted
        /// when null, while dates, flags, device and hardware-set identifiers, the identifier and
        /// the key are always written.
        /// </summary>
        private static void SerializeQualityCheckSummary(object instance, object writer)
        {
            // Only the exact type is accepted; a derived instance would lose its extra members, so
            // it is rejected instead.
            if (instance.GetType() != typeof(QualityCheckSummaryDto))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(QualityCheckSummaryDto), instance.GetType());
            }

            QualityCheckSummaryDto summary = (QualityCheckSummaryDto)instance;

            DateTime creationDate = GetQualityCheckSummaryCreationDate(instance);
            // Dates and identifiers use the length-delimited wire type because they are written as
            // nested sub-messages, not scalars.
            WriteFieldHeader(1, WireType.String, writer);
            WriteDateTime(creationDate, writer);

            string description = summary.Description;
            if (description != null)
            {
                WriteFieldHeader(2, WireType.String, writer);
                ProtoWriter.WriteString(description, (ProtoWriter)writer);
            }

            IList<MediaBaseDto> media = summary.Media;
            // A null media list writes nothing, and an empty list writes nothing as well, so the
            // reader cannot tell the two apart.
            if (media != null)
            {
                IEnumerator<MediaBaseDto> enumerator = media.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        MediaBaseDto current = enumerator.Current;
                        // Each media item is repeated under field 3 as its own sub-message,
                        // keeping list order on the wire.
                        WriteFieldHeader(3, WireType.String, writer);
                        SubItemToken token = ProtoWriter.StartSubItem(current, (ProtoWriter)writer);
                        ForwardWriteDtoBase(current, writer);
                        // The token from StartSubItem must close the same item; closing out of
                        // order would corrupt the length prefixes.
                        EndWriterSubItem(token, writer);
                    }
                }
                finally
                {
                    // The enumerator is disposed even when writing an item throws.
                    if (enumerator != null)
                    {
                        DisposeObject(enumerator);
                    }
                }
            }

            int? interval = summary.Interval;
            // Only values present are written; zero is still emitted when set, so a set zero
            // differs from a missing interval.
            if (interval.HasValue)
            {
                WriteFieldHeader(4, WireType.Variant, writer);
                WriteInt32(interval.GetValueOrDefault(), writer);
            }

            Guid? standardGuid = summary.StandardGuid;
            if (standardGuid.HasValue)
            {
                ProtoWriter.WriteFieldHeader(5, WireType.String, (ProtoWriter)writer);
                WriteGuid(standardGuid.GetValueOrDefault(), writer);
            }

            string standardName = summary.StandardName;
            if (standardName != null)
            {
                WriteFieldHeader(6, WireType.String, writer);
                ProtoWriter.WriteString(standardName, (ProtoWriter)writer);
            }

            Guid? acceptanceTestGuid = summary.AcceptanceTestGuid;
            if (acceptanceTestGuid.HasValue)
            {
                WriteFieldHeader(7, WireType.String, writer);
                WriteGuid(acceptanceTestGuid.GetValueOrDefault(), writer);
            }

            bool isAcceptance = GetQualityCheckSummaryIsAcceptance(instance);
            WriteFieldHeader(8, WireType.Variant, writer);
            // Booleans and the key are written unconditionally, so false and zero still appear on
            // the wire.
            WriteBoolean(isAcceptance, writer);

            Guid deviceGuid = GetQualityCheckSummaryDeviceGuid(instance);
            ProtoWriter.WriteFieldHeader(9, WireType.String, (ProtoWriter)writer);
            WriteGuid(deviceGuid, writer);

            Guid hardwareSetGuid = summary.HardwareSetGuid;
            WriteFieldHeader(10, WireType.String, writer);
            BclHelpers.WriteGuid(hardwareSetGuid, (ProtoWriter)writer);

            object hardwareSetName = GetQualityCheckSummaryHardwareSetName(instance);
            if (hardwareSetName != null)
            {
                ProtoWriter.WriteFieldHeader(11, WireType.String, (ProtoWriter)writer);
                WriteString(hardwareSetName, writer);
            }

            object deviceName = GetQualityCheckSummaryDeviceName(instance);
            if (deviceName != null)
            {
                ProtoWriter.WriteFieldHeader(12, WireType.String, (ProtoWriter)writer);
                WriteString(deviceName, writer);
            }

            object deviceLocation = GetQualityCheckSummaryDeviceLocation(instance);
            if (deviceLocation != null)
            {
                WriteFieldHeader(13, WireType.String, writer);
                WriteString(deviceLocation, writer);
            }

            object comment = GetQualityCheckSummaryComment(instance);
            if (comment != null)
            {
                WriteFieldHeader(14, WireType.String, writer);
                WriteString(comment, writer);
            }

            int? hardwareSetType = summary.HardwareSetType;
            if (hardwareSetType.HasValue)
            {
                ProtoWriter.WriteFieldHeader(15, WireType.Variant, (ProtoWriter)writer);
                WriteInt32(hardwareSetType.GetValueOrDefault(), writer);
            }

            // Fields 16 to 19 come from the shared base types and follow the summary's own fields.
            Guid guid = ((DtoStandardBase)instance).Guid;
            WriteFieldHeader(16, WireType.String, writer);
            BclHelpers.WriteGuid(guid, (ProtoWriter)writer);

            bool isDeleted = GetIsDeleted(instance);
            WriteFieldHeader(17, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isDeleted, (ProtoWriter)writer);

            DateTime? deletionDate = ((DtoStandardBase)instance).DeletionDate;
            if (deletionDate.HasValue)
            {
                ProtoWriter.WriteFieldHeader(18, WireType.String, (ProtoWriter)writer);
                BclHelpers.WriteDateTime(deletionDate.GetValueOrDefault(), (ProtoWriter)writer);
            }

            int key = ((DtoBase)instance).Key;
            ProtoWriter.WriteFieldHeader(19, WireType.Variant, (ProtoWriter)writer);
            ProtoWriter.WriteInt32(key, (ProtoWriter)writer);
        }
    }
}
