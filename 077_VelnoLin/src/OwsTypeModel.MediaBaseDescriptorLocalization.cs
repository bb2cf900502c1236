namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : global::ProtoBuf.Meta.TypeModel
{
    /// <summary>
    /// Writes a descriptor localization as fields 1-7. A null descriptor, culture code, short name
    /// or verbose name, or an empty deletion date, is left off the wire, so reading it back leaves
    /// that member at its default. The deleted flag and the key are always written, even when false
    /// or zero.
    /// </summary>
    private static void SerializeMediaBaseDescriptorLocalization(object value, object writer)
    {
        // The check is for the exact runtime type, not assignability, so a subclass of the
        // localization DTO throws here instead of being written with only the base fields.
        if (value.GetType() != typeof(global::VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto))
        {
            ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto), value.GetType());
        }

        global::VelnoLin.Data.Dto.MediaBaseDescriptorDto mediaDescriptor = ((global::VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto)value).MediaDescriptor;
        if (mediaDescriptor != null)
        {
            WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
            // The descriptor is written as a net object with the reference option, so a descriptor
            // shared by several localizations is sent once and referred to after that. The 114
            // must match the value passed in the matching read, or the reference cannot be
            // resolved.
            global::ProtoBuf.BclHelpers.WriteNetObject(mediaDescriptor, (global::ProtoBuf.ProtoWriter)writer, 114, global::ProtoBuf.BclHelpers.NetObjectOptions.AsReference);
        }

        object cultureCode = GetMediaLocalizationCultureCode(value);
        if (cultureCode != null)
        {
            WriteFieldHeader(2, global::ProtoBuf.WireType.String, writer);
            global::ProtoBuf.ProtoWriter.WriteString((string)cultureCode, (global::ProtoBuf.ProtoWriter)writer);
        }

        object shortName = GetMediaLocalizationShortName(value);
        if (shortName != null)
        {
            WriteFieldHeader(3, global::ProtoBuf.WireType.String, writer);
            WriteString(shortName, writer);
        }

        object verboseName = GetMediaLocalizationVerboseName(value);
        if (verboseName != null)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, (global::ProtoBuf.ProtoWriter)writer);
            global::ProtoBuf.ProtoWriter.WriteString((string)verboseName, (global::ProtoBuf.ProtoWriter)writer);
        }

        bool isDeleted = GetMediaLocalizationIsDeleted(value);
        // The deleted flag is written even when false, unlike the optional strings above, so it is
        // always present on the wire.
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.Variant, (global::ProtoBuf.ProtoWriter)writer);
        global::ProtoBuf.ProtoWriter.WriteBoolean(isDeleted, (global::ProtoBuf.ProtoWriter)writer);

        global::System.Nullable<global::System.DateTime> deletionDate = ((global::VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto)value).DeletionDate;
        if (deletionDate.HasValue)
        {
            global::System.DateTime date = deletionDate.GetValueOrDefault();
            WriteFieldHeader(6, global::ProtoBuf.WireType.String, writer);
            WriteDateTime(date, writer);
        }

        // The key is written last as field 7, even when it is zero.
        int key = GetBaseKey(value);
        WriteFieldHeader(7, global::ProtoBuf.WireType.Variant, writer);
        WriteInt32(key, writer);
    }

    /// <summary>
    /// Fields can come in any order and any number of times. When a field repeats, the last value
    /// read wins. The instance is created before its first member is set and then noted with the
    /// reader, so that references to it met later in the same stream resolve to this object.
    /// </summary>
    private static global::VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto DeserializeMediaBaseDescriptorLocalization(object value, object reader)
    {
        int fieldNumber;
        // A field header of zero or less ends this message.
        while ((fieldNumber = ReadFieldHeader2(reader)) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    {
                        if (value == null)
                        {
                            value = CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto));
                            NoteReaderObject(value, reader);
                        }

                        // The current descriptor is passed in so a reference read can resolve to
                        // an object that was already seen. Only a non-null result replaces the
                        // member.
                        global::VelnoLin.Data.Dto.MediaBaseDescriptorDto mediaDescriptor = (global::VelnoLin.Data.Dto.MediaBaseDescriptorDto)ReadNetObjectFromReader((object)GetMediaLocalizationMediaDescriptor(value), reader, 114, typeof(global::VelnoLin.Data.Dto.MediaBaseDescriptorDto), global::ProtoBuf.BclHelpers.NetObjectOptions.AsReference);
                        if (mediaDescriptor != null)
                        {
                            SetMediaLocalizationMediaDescriptor(value, mediaDescriptor);
                        }
                        break;
                    }

                case 2:
                    {
                        if (value == null)
                        {
                            value = CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto));
                            NoteReaderObject(value, reader);
                        }

                        string cultureCode = (string)ReadString2(reader);
                        // A null read leaves the existing culture code as it is, instead of
                        // clearing it.
                        if (cultureCode != null)
                        {
                            SetMediaLocalizationCultureCode(value, cultureCode);
                        }
                        break;
                    }

                case 3:
                    {
                        if (value == null)
                        {
                            value = CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto));
                            NoteReaderObject(value, reader);
                        }

                        string shortName = ((global::ProtoBuf.ProtoReader)reader).ReadString();
                        if (shortName != null)
                        {
                            SetMediaLocalizationShortName(value, shortName);
                        }
                        break;
                    }

                case 4:
                    {
                        if (value == null)
                        {
                            value = global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto));
                            NoteReaderObject(value, reader);
                        }

                        string verboseName = (string)ReadString2(reader);
                        if (verboseName != null)
                        {
                            SetMediaLocalizationVerboseName(value, verboseName);
                        }
                        break;
                    }

                case 5:
                    {
                        if (value == null)
                        {
                            value = CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto));
                            NoteReaderObject(value, reader);
                        }

                        bool isDeleted = ReadBoolean2(reader);
                        SetMediaLocalizationIsDeleted(value, isDeleted);
                        break;
                    }

                case 6:
                    {
                        if (value == null)
                        {
                            value = CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto));
                            NoteReaderObject(value, reader);
                        }

                        // Any date that is read is wrapped as a value that is present. A missing
                        // field 6 leaves the deletion date as it already was.
                        global::System.Nullable<global::System.DateTime> deletionDate = new global::System.Nullable<global::System.DateTime>(ReadDateTime(reader));
                        ((global::VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto)value).DeletionDate = deletionDate;
                        break;
                    }

                case 7:
                    {
                        if (value == null)
                        {
                            value = CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto));
                            NoteReaderObject(value, reader);
                        }

                        int key = ReadInt322(reader);
                        SetBaseKey(value, key);
                        break;
                    }

                // An unknown field number is still consumed, so the reader stays aligned and a
                // newer writer can add fields without breaking this reader.
                default:
                    {
                        if (value == null)
                        {
                            value = CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto));
                            NoteReaderObject(value, reader);
                        }

                        SkipReaderField(reader);
                        break;
                    }
            }
        }

        // A message with no fields still produces an empty instance, so the caller never gets null
        // back.
        if (value == null)
        {
            value = CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto));
            global::ProtoBuf.ProtoReader.NoteObject(value, (global::ProtoBuf.ProtoReader)reader);
        }

        return (global::VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto)value;
    }

    /// <summary>
    /// All three members are plain ints and are always written, zero included. Because of this, a
    /// round trip keeps a zero id as zero and does not drop it.
    /// </summary>
    private static void SerializeMediaBaseQualityCheckRelationship(object value, object writer)
    {
        if (value.GetType() != typeof(global::VelnoLin.Data.Dto.MediaBaseQualityCheckRelationshipDto))
        {
            ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.MediaBaseQualityCheckRelationshipDto), value.GetType());
        }

        int qualityCheckId = GetMediaQualityCheckRelationshipQualityCheckId(value);
        WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
        WriteInt32(qualityCheckId, writer);

        int mediaBaseId = GetMediaQualityCheckRelationshipMediaBaseId(value);
        WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, writer);
        WriteInt32(mediaBaseId, writer);

        int key = GetBaseKey(value);
        WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, writer);
        WriteInt32(key, writer);
    }

    /// <summary>
    /// Each field number maps to a single member. A missing field leaves that member at the default
    /// of an object made without running its constructor.
    /// </summary>
    private static global::VelnoLin.Data.Dto.MediaBaseQualityCheckRelationshipDto DeserializeMediaBaseQualityCheckRelationship(object value, object reader)
    {
        int fieldNumber;
        while ((fieldNumber = ReadFieldHeader2(reader)) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    {
                        if (value == null)
                        {
                            value = CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.MediaBaseQualityCheckRelationshipDto));
                            global::ProtoBuf.ProtoReader.NoteObject(value, (global::ProtoBuf.ProtoReader)reader);
                        }

                        int qualityCheckId = ReadInt322(reader);
                        SetMediaQualityCheckRelationshipQualityCheckId(value, qualityCheckId);
                        break;
                    }

                case 2:
                    {
                        if (value == null)
                        {
                            value = global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.MediaBaseQualityCheckRelationshipDto));
                            NoteReaderObject(value, reader);
                        }

                        int mediaBaseId = ReadInt322(reader);
                        SetMediaQualityCheckRelationshipMediaBaseId(value, mediaBaseId);
                        break;
                    }

                case 3:
                    {
                        if (value == null)
                        {
                            value = CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.MediaBaseQualityCheckRelationshipDto));
                            NoteReaderObject(value, reader);
                        }

                        int key = ReadInt322(reader);
                        ((global::VelnoLin.Data.Dto.Base.DtoBase)value).Key = key;
                        break;
                    }

                default:
                    {
                        if (value == null)
                        {
                            value = global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.MediaBaseQualityCheckRelationshipDto));
                            NoteReaderObject(value, reader);
                        }

                        SkipReaderField(reader);
                        break;
                    }
            }
        }

        // A message with no fields still produces an instance, so the caller never gets null back.
        if (value == null)
        {
            value = global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.MediaBaseQualityCheckRelationshipDto));
            NoteReaderObject(value, reader);
        }

        return (global::VelnoLin.Data.Dto.MediaBaseQualityCheckRelationshipDto)value;
    }

    /// <summary>
    /// Writes a media frame. The media base guid, the title, the frame type name and the deletion
    /// date are written only when present. The standard guid, the deleted flag and the key are
    /// always written.
    /// </summary>
    private static void SerializeMediaFrame(object value, object writer)
    {
        if (value.GetType() != typeof(global::VelnoLin.Data.Dto.MediaFrameDto))
        {
            ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.MediaFrameDto), value.GetType());
        }

        // A nullable Guid: an empty value leaves out field 1 completely, while a value that is
        // present is written in the library's guid layout.
        global::System.Nullable<global::System.Guid> mediaBaseGuid = ((global::VelnoLin.Data.Dto.MediaFrameDto)value).MediaBaseGuid;
        if (mediaBaseGuid.HasValue)
        {
            global::System.Guid guid = mediaBaseGuid.GetValueOrDefault();
            WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
            global::ProtoBuf.BclHelpers.WriteGuid(guid, (global::ProtoBuf.ProtoWriter)writer);
        }

        object title = GetMediaFrameTitle(value);
        if (title != null)
        {
            WriteFieldHeader(2, global::ProtoBuf.WireType.String, writer);
            WriteString(title, writer);
        }

        object frameTypeQualifiedName = GetMediaFrameFrameTypeQualifiedName(value);
        if (frameTypeQualifiedName != null)
        {
            WriteFieldHeader(3, global::ProtoBuf.WireType.String, writer);
            WriteString(frameTypeQualifiedName, writer);
        }

        // The standard guid has no null check, so an empty guid is still written as field 4.
        global::System.Guid standardGuid = GetStandardGuid(value);
        WriteFieldHeader(4, global::ProtoBuf.WireType.String, writer);
        WriteGuid(standardGuid, writer);

        bool isDeleted = GetIsDeleted(value);
        WriteFieldHeader(5, global::ProtoBuf.WireType.Variant, writer);
        WriteBoolean(isDeleted, writer);

        // The deletion date is read through the standard base type, which covers the deletion
        // members that the frame inherits.
        global::System.Nullable<global::System.DateTime> deletionDate = ((global::VelnoLin.Data.Dto.Base.DtoStandardBase)value).DeletionDate;
        if (deletionDate.HasValue)
        {
            global::System.DateTime date = deletionDate.GetValueOrDefault();
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.String, (global::ProtoBuf.ProtoWriter)writer);
            WriteDateTime(date, writer);
        }

        int key = ((global::VelnoLin.Data.Dto.Base.DtoBase)value).Key;
        WriteFieldHeader(7, global::ProtoBuf.WireType.Variant, writer);
        WriteInt32(key, writer);
    }
}
