using System;
using System.Collections.Generic;
using VelnoLin.Data.Serialization;
using VelnoLin.Data.Dto.Protobuf.Contracts;
using ProtoBuf;
using ProtoBuf.Meta;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Dto.Media;

namespace VelnoLin.Data.Serialization.Protobuf
{
    public sealed partial class OwsTypeModel : TypeModel
    {
        /// <summary>
        /// Writes a FindingDto as numbered protobuf fields 1 to 12, in ascending field order;
        /// ReadFindingDto must keep the same numbers and wire types or stored records stop
        /// round-tripping.
        /// </summary>
        private static void WriteFindingDto(object o, object writer)
        {
            // Only the exact FindingDto type is accepted; a subclass instance throws here instead
            // of being written with its extra members silently dropped.
            if (o.GetType() != typeof(FindingDto))
                TypeModel.ThrowUnexpectedSubtype(typeof(FindingDto), o.GetType());

            int patientId = ((FindingDto)o).PatientId;
            WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32(patientId, (ProtoWriter)writer);

            // Patient and responsible doctor are always written, even when zero, so a reader
            // always sees fields 1 and 2 for records produced here.
            int responsibleDoctorId = GetFindingResponsibleDoctorId(o);
            WriteFieldHeader(2, WireType.Variant, writer);
            WriteInt32(responsibleDoctorId, writer);

            // A null AssociatedMediaId writes nothing at all; the reader then leaves the property
            // at its default, so absence and null stay equivalent.
            int? associatedMediaId = ((FindingDto)o).AssociatedMediaId;
            if (associatedMediaId.HasValue)
            {
                WriteFieldHeader(3, WireType.Variant, writer);
                WriteInt32(associatedMediaId.GetValueOrDefault(), writer);
            }

            // Null strings are skipped rather than written, because the string writer cannot
            // encode null; an empty string is still written as a zero-length field.
            object title = GetFindingTitle(o);
            if (title != null)
            {
                WriteFieldHeader(4, WireType.String, writer);
                ProtoWriter.WriteString((string)title, (ProtoWriter)writer);
            }

            object description = GetFindingDescription(o);
            if (description != null)
            {
                WriteFieldHeader(5, WireType.String, writer);
                ProtoWriter.WriteString((string)description, (ProtoWriter)writer);
            }

            DateTime creationTimeStamp = GetFindingCreationTimeStamp(o);
            // The timestamp goes out as a length-delimited sub-message, which is why its wire type
            // is String and not Variant.
            WriteFieldHeader(6, WireType.String, writer);
            WriteDateTime(creationTimeStamp, writer);

            object anatomicRegions = GetFindingAnatomicRegions(o);
            if (anatomicRegions != null)
            {
                ProtoWriter.WriteFieldHeader(7, WireType.String, (ProtoWriter)writer);
                WriteString(anatomicRegions, writer);
            }

            object imageFilePath = GetFindingImageFilePath(o);
            if (imageFilePath != null)
            {
                WriteFieldHeader(8, WireType.String, writer);
                WriteString(imageFilePath, writer);
            }

            // Fields 9 to 12 come from the shared standard base members, so every DTO built on
            // that base carries the same identity and deletion data.
            Guid guid = GetStandardGuid(o);
            ProtoWriter.WriteFieldHeader(9, WireType.String, (ProtoWriter)writer);
            BclHelpers.WriteGuid(guid, (ProtoWriter)writer);

            bool isDeleted = GetIsDeleted(o);
            WriteFieldHeader(10, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isDeleted, (ProtoWriter)writer);

            // The deletion date is written only when set; IsDeleted in field 10 is written
            // independently, so the two are not forced to agree.
            DateTime? deletionDate = ((DtoStandardBase)o).DeletionDate;
            if (deletionDate.HasValue)
            {
                WriteFieldHeader(11, WireType.String, writer);
                WriteDateTime(deletionDate.GetValueOrDefault(), writer);
            }

            int key = GetBaseKey(o);
            WriteFieldHeader(12, WireType.Variant, writer);
            WriteInt32(key, writer);
        }

        /// <summary>
        /// Reads fields until the header reader returns zero at the end of the message. A null o
        /// means no instance exists yet, and it is created on the first field seen.
        /// </summary>
        private static FindingDto ReadFindingDto(object o, object reader)
        {
            int fieldNumber;
            while ((fieldNumber = ReadFieldHeader2(reader)) > 0)
            {
                switch (fieldNumber)
                {
                    case 1:
                    {
                        if (o == null)
                        {
                            // The object is created without running a constructor, so initializers
                            // in FindingDto do not run and any field absent from the stream keeps
                            // its zero value.
                            FindingDto created = (FindingDto)BclHelpers.GetUninitializedObject(typeof(FindingDto));
                            // Registering the new instance with the reader before filling it lets
                            // references to this object resolve to the same instance.
                            NoteReaderObject(created, reader);
                            o = created;
                        }
                        int patientId = ReadInt322(reader);
                        SetFindingPatientId(o, patientId);
                        break;
                    }
                    case 2:
                    {
                        if (o == null)
                        {
                            FindingDto created = (FindingDto)CreateUninitializedObject(typeof(FindingDto));
                            NoteReaderObject(created, reader);
                            o = created;
                        }
                        int responsibleDoctorId = ReadInt322(reader);
                        SetFindingResponsibleDoctorId(o, responsibleDoctorId);
                        break;
                    }
                    case 3:
                    {
                        if (o == null)
                        {
                            FindingDto created = (FindingDto)CreateUninitializedObject(typeof(FindingDto));
                            NoteReaderObject(created, reader);
                            o = created;
                        }
                        // Any value present, including 0, becomes a non-null id; only an absent
                        // field 3 leaves the id null.
                        int? associatedMediaId = new int?(ReadInt322(reader));
                        ((FindingDto)o).AssociatedMediaId = associatedMediaId;
                        break;
                    }
                    case 4:
                    {
                        if (o == null)
                        {
                            FindingDto created = (FindingDto)CreateUninitializedObject(typeof(FindingDto));
                            NoteReaderObject(created, reader);
                            o = created;
                        }
                        string title = ((ProtoReader)reader).ReadString();
                        // A null result leaves the earlier value in place, so an existing instance
                        // keeps its title instead of having it cleared.
                        if (title != null)
                            SetFindingTitle(o, title);
                        break;
                    }
                    case 5:
                    {
                        if (o == null)
                        {
                            FindingDto created = (FindingDto)BclHelpers.GetUninitializedObject(typeof(FindingDto));
                            NoteReaderObject(created, reader);
                            o = created;
                        }
                        string description = (string)ReadString2(reader);
                        if (description != null)
                            SetFindingDescription(o, description);
                        break;
                    }
                    case 6:
                    {
                        if (o == null)
                        {
                            FindingDto created = (FindingDto)CreateUninitializedObject(typeof(FindingDto));
                            NoteReaderObject(created, reader);
                            o = created;
                        }
                        DateTime creationTimeStamp = ReadDateTime(reader);
                        ((FindingDto)o).CreationTimeStamp = creationTimeStamp;
                        break;
                    }
                    case 7:
                    {
                        if (o == null)
                        {
                            FindingDto created = (FindingDto)CreateUninitializedObject(typeof(FindingDto));
                            NoteReaderObject(created, reader);
                            o = created;
                        }
                        string anatomicRegions = (string)ReadString2(reader);
                        if (anatomicRegions != null)
                            SetFindingAnatomicRegions(o, anatomicRegions);
                        break;
                    }
                    case 8:
                    {
                        if (o == null)
                        {
                            FindingDto created = (FindingDto)CreateUninitializedObject(typeof(FindingDto));
                            NoteReaderObject(created, reader);
                            o = created;
                        }
                        string imageFilePath = (string)ReadString2(reader);
                        if (imageFilePath != null)
                            ((FindingDto)o).ImageFilePath = imageFilePath;
                        break;
                    }
                    case 9:
                    {
                        if (o == null)
                        {
                            FindingDto created = (FindingDto)CreateUninitializedObject(typeof(FindingDto));
                            NoteReaderObject(created, reader);
                            o = created;
                        }
                        Guid guid = ReadGuid(reader);
                        SetStandardGuid(o, guid);
                        break;
                    }
                    case 10:
                    {
                        if (o == null)
                        {
                            FindingDto created = (FindingDto)CreateUninitializedObject(typeof(FindingDto));
                            NoteReaderObject(created, reader);
                            o = created;
                        }
                        bool isDeleted = ReadBoolean2(reader);
                        SetStandardIsDeleted(o, isDeleted);
                        break;
                    }
                    case 11:
                    {
                        if (o == null)
                        {
                            FindingDto created = (FindingDto)CreateUninitializedObject(typeof(FindingDto));
                            NoteReaderObject(created, reader);
                            o = created;
                        }
                        DateTime? deletionDate = new DateTime?(ReadDateTime(reader));
                        ((DtoStandardBase)o).DeletionDate = deletionDate;
                        break;
                    }
                    case 12:
                    {
                        if (o == null)
                        {
                            FindingDto created = (FindingDto)CreateUninitializedObject(typeof(FindingDto));
                            NoteReaderObject(created, reader);
                            o = created;
                        }
                        int key = ((ProtoReader)reader).ReadInt32();
                        SetBaseKey(o, key);
                        break;
                    }
                    // Unknown field numbers are skipped rather than rejected, so data written with
                    // more fields still loads.
                    default:
                    {
                        if (o == null)
                        {
                            FindingDto created = (FindingDto)CreateUninitializedObject(typeof(FindingDto));
                            NoteReaderObject(created, reader);
                            o = created;
                        }
                        SkipReaderField(reader);
                        break;
                    }
                }
            }

            // An empty message still yields an instance with every member at its zero value, never
            // null.
            if (o == null)
            {
                FindingDto created = (FindingDto)BclHelpers.GetUninitializedObject(typeof(FindingDto));
                NoteReaderObject(created, reader);
                o = created;
            }
            return (FindingDto)o;
        }

        /// <summary>
        /// MediaState goes out as explicit numbers, 1 for Active and 2 for Archived, independent of
        /// the enum's own underlying values. Any other value throws, so reordering or adding
        /// members needs a matching entry here and in Read.
        /// </summary>
        private static void Write(MediaState o, object writer)
        {
            WriteFieldHeader(1, WireType.Variant, writer);
            if (o == MediaState.Active)
                WriteInt32(1, writer);
            else if (o == MediaState.Archived)
                WriteInt32(2, writer);
            else
                ThrowEnumWriteException(writer, o);
        }

        private static MediaState Read(MediaState o, object reader)
        {
            // The default is only returned if the value is unrecognized and the throw helper
            // returns; on the normal path the result is always Active or Archived.
            MediaState result = default(MediaState);
            int value = ((ProtoReader)reader).ReadInt32();
            if (value == 1)
                result = MediaState.Active;
            else if (value == 2)
                result = MediaState.Archived;
            else
                ThrowReaderEnumException(reader, typeof(MediaState), value);
            return result;
        }
    }
}
