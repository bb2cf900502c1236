using System;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using ProtoBuf;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : TypeModel
{
    /// <summary>
    /// Builds a HardwareSetSlimDto from field numbers 1-9. When value is null, a new instance is
    /// created lazily. Fields that are absent keep whatever the instance already holds.
    /// </summary>
    private static HardwareSetSlimDto ReadHardwareSetSlimDto(object value, object reader)
    {
        int field;
        while ((field = ReadFieldHeader2(reader)) > 0)
        {
            // Allocation waits until the first field header arrives. NoteObject registers the
            // instance with the reader for reference tracking before any member is assigned.
            if (value == null)
            {
                // GetUninitializedObject skips every constructor, so field initializers and
                // constructor defaults never run here.
                value = BclHelpers.GetUninitializedObject(typeof(HardwareSetSlimDto));
                ProtoReader.NoteObject(value, (ProtoReader)reader);
            }
            switch (field)
            {
            case 1:
            {
                string name = ((ProtoReader)reader).ReadString();
                if (name != null)
                {
                    SetHardwareSetSlimName(value, name);
                }
                break;
            }
            case 2:
            {
                // The wire has no null marker for this field. If field 2 is present, the property
                // always ends up with a value, even 0. If it is absent, the property is left
                // untouched.
                int? hardwareSetType = new int?(((ProtoReader)reader).ReadInt32());
                ((HardwareSetSlimDto)value).HardwareSetType = hardwareSetType;
                break;
            }
            case 3:
            {
                string uId = ((ProtoReader)reader).ReadString();
                if (uId != null)
                {
                    SetHardwareSetSlimUId(value, uId);
                }
                break;
            }
            case 4:
            {
                int? deviceId = new int?(ReadInt322(reader));
                ((HardwareSetSlimDto)value).DeviceId = deviceId;
                break;
            }
            case 5:
            {
                bool isActive = ReadBoolean2(reader);
                SetIsActive(value, isActive);
                break;
            }
            case 6:
            {
                Guid guid = ReadGuid(reader);
                SetStandardGuid(value, guid);
                break;
            }
            case 7:
            {
                bool isDeleted = ReadBoolean2(reader);
                SetStandardIsDeleted(value, isDeleted);
                break;
            }
            case 8:
            {
                DateTime? deletionDate = new DateTime?(ReadDateTime(reader));
                ((DtoStandardBase)value).DeletionDate = deletionDate;
                break;
            }
            case 9:
            {
                int key = ReadInt322(reader);
                ((DtoBase)value).Key = key;
                break;
            }
            default:
                // Unknown field numbers are skipped rather than rejected. This lets records
                // written with newer fields still be read.
                SkipReaderField(reader);
                break;
            }
        }
        // An empty record still returns a non-null instance, also created without a constructor.
        if (value == null)
        {
            value = BclHelpers.GetUninitializedObject(typeof(HardwareSetSlimDto));
            ProtoReader.NoteObject(value, (ProtoReader)reader);
        }
        return (HardwareSetSlimDto)value;
    }

    /// <summary>
    /// Writes a MediaBaseSlimDto as fields 1-7, the same numbering ReadMediaBaseSlimDto expects.
    /// Subclasses are rejected by the exact type check, because their extra members would be lost.
    /// </summary>
    private static void WriteDtoStandardFields(object value, object writer)
    {
        if (value.GetType() != typeof(MediaBaseSlimDto))
        {
            ThrowUnexpectedSubtype(GetTypeFromHandle(typeof(MediaBaseSlimDto).TypeHandle), value.GetType());
        }
        Guid rootNode = GetMediaSlimRootNode(value);
        ProtoWriter.WriteFieldHeader(1, WireType.String, (ProtoWriter)writer);
        WriteGuid(rootNode, writer);
        DateTime creationTimeStamp = GetMediaSlimCreationTimeStamp(value);
        ProtoWriter.WriteFieldHeader(2, WireType.String, (ProtoWriter)writer);
        BclHelpers.WriteDateTime(creationTimeStamp, (ProtoWriter)writer);
        // A null name writes no field 3. On read, the name is then left unset, so null round-trips
        // as absent.
        object name = GetMediaSlimName(value);
        if (name != null)
        {
            ProtoWriter.WriteFieldHeader(3, WireType.String, (ProtoWriter)writer);
            ProtoWriter.WriteString((string)name, (ProtoWriter)writer);
        }
        Guid guid = GetStandardGuid(value);
        WriteFieldHeader(4, WireType.String, writer);
        BclHelpers.WriteGuid(guid, (ProtoWriter)writer);
        // IsDeleted is always written, even when false. Key is likewise always written, even when
        // 0.
        bool isDeleted = ((DtoStandardBase)value).IsDeleted;
        WriteFieldHeader(5, WireType.Variant, writer);
        WriteBoolean(isDeleted, writer);
        DateTime? deletionDate = ((DtoStandardBase)value).DeletionDate;
        // DeletionDate is written only when it has a value. A missing field 6 therefore reads back
        // as the property left unchanged, which is null on a fresh instance.
        if (deletionDate.HasValue)
        {
            DateTime dateTime = deletionDate.GetValueOrDefault();
            WriteFieldHeader(6, WireType.String, writer);
            WriteDateTime(dateTime, writer);
        }
        int key = GetBaseKey(value);
        ProtoWriter.WriteFieldHeader(7, WireType.Variant, (ProtoWriter)writer);
        ProtoWriter.WriteInt32(key, (ProtoWriter)writer);
    }

    /// <summary>
    /// Mirrors WriteDtoStandardFields: 1 root node, 2 creation time, 3 name, 4 guid, 5 deleted
    /// flag, 6 deletion date, 7 key. Renumbering either side breaks existing data.
    /// </summary>
    private static MediaBaseSlimDto ReadMediaBaseSlimDto(object value, object reader)
    {
        int field;
        while ((field = ((ProtoReader)reader).ReadFieldHeader()) > 0)
        {
            if (value == null)
            {
                value = BclHelpers.GetUninitializedObject(typeof(MediaBaseSlimDto));
                ProtoReader.NoteObject(value, (ProtoReader)reader);
            }
            switch (field)
            {
            case 1:
            {
                Guid rootNode = BclHelpers.ReadGuid((ProtoReader)reader);
                SetMediaSlimRootNode(value, rootNode);
                break;
            }
            case 2:
            {
                DateTime creationTimeStamp = ReadDateTime(reader);
                SetMediaSlimCreationTimeStamp(value, creationTimeStamp);
                break;
            }
            case 3:
            {
                string name = (string)ReadString2(reader);
                if (name != null)
                {
                    SetMediaSlimName(value, name);
                }
                break;
            }
            case 4:
            {
                Guid guid = ReadGuid(reader);
                SetStandardGuid(value, guid);
                break;
            }
            case 5:
            {
                bool isDeleted = ((ProtoReader)reader).ReadBoolean();
                SetStandardIsDeleted(value, isDeleted);
                break;
            }
            case 6:
            {
                // A present field 6 always yields a non-null DeletionDate.
                DateTime? deletionDate = new DateTime?(ReadDateTime(reader));
                ((DtoStandardBase)value).DeletionDate = deletionDate;
                break;
            }
            case 7:
            {
                int key = ((ProtoReader)reader).ReadInt32();
                SetBaseKey(value, key);
                break;
            }
            default:
                ((ProtoReader)reader).SkipField();
                break;
            }
        }
        if (value == null)
        {
            value = BclHelpers.GetUninitializedObject(typeof(MediaBaseSlimDto));
            ProtoReader.NoteObject(value, (ProtoReader)reader);
        }
        return (MediaBaseSlimDto)value;
    }
}
