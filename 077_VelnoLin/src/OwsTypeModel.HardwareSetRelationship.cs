using System;
using ProtoBuf;
using ProtoBuf.Meta;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : TypeModel
{
    /// <summary>
    /// Reads fields until the header read returns zero or less, which ends the message. When o is
    /// null, the record is built lazily on the first field. If there are no fields at all, it is
    /// built after the loop, so a record is always returned and never null.
    /// </summary>
    private static DeviceSlimDto DeserializeDeviceSlimDto(object o, object reader)
    {
        int fieldNumber;
        while ((fieldNumber = ReadFieldHeader2(reader)) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                {
                    // Every branch creates the record before consuming the field's payload. This
                    // way a record exists and is registered with the reader even when the field is
                    // only skipped.
                    if (o == null)
                    {
                        DeviceSlimDto created = (DeviceSlimDto)CreateUninitializedObject(GetTypeFromHandle(typeof(DeviceSlimDto).TypeHandle));
                        // The new instance is noted with the reader before any member is set. The
                        // created variable and o point to the same instance, so setting fields
                        // afterwards fills in the registered object.
                        ProtoReader.NoteObject(created, (ProtoReader)reader);
                        o = created;
                    }
                    string uid = (string)ReadString2(reader);
                    // A null string leaves any existing value on a supplied record in place rather
                    // than clearing it.
                    if (uid != null)
                    {
                        SetDeviceSlimUid(o, uid);
                    }
                    break;
                }
                case 2:
                {
                    if (o == null)
                    {
                        DeviceSlimDto created = (DeviceSlimDto)CreateUninitializedObject(GetTypeFromHandle(typeof(DeviceSlimDto).TypeHandle));
                        NoteReaderObject(created, reader);
                        o = created;
                    }
                    string type = (string)ReadString2(reader);
                    if (type != null)
                    {
                        SetDeviceSlimType(o, type);
                    }
                    break;
                }
                case 3:
                {
                    if (o == null)
                    {
                        DeviceSlimDto created = (DeviceSlimDto)CreateUninitializedObject(GetTypeFromHandle(typeof(DeviceSlimDto).TypeHandle));
                        ProtoReader.NoteObject(created, (ProtoReader)reader);
                        o = created;
                    }
                    string name = (string)ReadString2(reader);
                    if (name != null)
                    {
                        SetDeviceSlimName(o, name);
                    }
                    break;
                }
                case 4:
                {
                    if (o == null)
                    {
                        DeviceSlimDto created = (DeviceSlimDto)CreateUninitializedObject(GetTypeFromHandle(typeof(DeviceSlimDto).TypeHandle));
                        NoteReaderObject(created, reader);
                        o = created;
                    }
                    string location = (string)ReadString2(reader);
                    if (location != null)
                    {
                        SetDeviceSlimLocation(o, location);
                    }
                    break;
                }
                case 5:
                {
                    if (o == null)
                    {
                        DeviceSlimDto created = (DeviceSlimDto)CreateUninitializedObject(GetTypeFromHandle(typeof(DeviceSlimDto).TypeHandle));
                        ProtoReader.NoteObject(created, (ProtoReader)reader);
                        o = created;
                    }
                    // A boolean field always overwrites the current value. Unlike the string
                    // fields, it has no null check.
                    bool isActive = ReadBoolean2(reader);
                    SetIsActive(o, isActive);
                    break;
                }
                case 6:
                {
                    if (o == null)
                    {
                        DeviceSlimDto created = (DeviceSlimDto)CreateUninitializedObject(GetTypeFromHandle(typeof(DeviceSlimDto).TypeHandle));
                        ProtoReader.NoteObject(created, (ProtoReader)reader);
                        o = created;
                    }
                    // The Guid is stored on the DtoStandardBase part of the record.
                    Guid guid = BclHelpers.ReadGuid((ProtoReader)reader);
                    ((DtoStandardBase)o).Guid = guid;
                    break;
                }
                case 7:
                {
                    if (o == null)
                    {
                        DeviceSlimDto created = (DeviceSlimDto)CreateUninitializedObject(GetTypeFromHandle(typeof(DeviceSlimDto).TypeHandle));
                        NoteReaderObject(created, reader);
                        o = created;
                    }
                    bool isDeleted = ((ProtoReader)reader).ReadBoolean();
                    SetStandardIsDeleted(o, isDeleted);
                    break;
                }
                case 8:
                {
                    if (o == null)
                    {
                        DeviceSlimDto created = (DeviceSlimDto)CreateUninitializedObject(typeof(DeviceSlimDto));
                        NoteReaderObject(created, reader);
                        o = created;
                    }
                    // Any deletion date present on the wire is stored as a value. A missing field
                    // 8 leaves DeletionDate unchanged, which for a newly created record means its
                    // uninitialized default.
                    DateTime? deletionDate = new DateTime?(ReadDateTime(reader));
                    ((DtoStandardBase)o).DeletionDate = deletionDate;
                    break;
                }
                case 9:
                {
                    if (o == null)
                    {
                        DeviceSlimDto created = (DeviceSlimDto)(object)BclHelpers.GetUninitializedObject(GetTypeFromHandle(typeof(DeviceSlimDto).TypeHandle));
                        NoteReaderObject(created, reader);
                        o = created;
                    }
                    int key = ReadInt322(reader);
                    ((DtoBase)o).Key = key;
                    break;
                }
                // An unknown field number is consumed and discarded. Its bytes must still be
                // skipped so the next header read starts at the correct position.
                default:
                {
                    if (o == null)
                    {
                        DeviceSlimDto created = (DeviceSlimDto)CreateUninitializedObject(typeof(DeviceSlimDto));
                        NoteReaderObject(created, reader);
                        o = created;
                    }
                    ((ProtoReader)reader).SkipField();
                    break;
                }
            }
        }

        // Reached when the input held no fields and no record was supplied. Returns an
        // uninitialized record with every member left at its default.
        if (o == null)
        {
            DeviceSlimDto created = (DeviceSlimDto)(object)BclHelpers.GetUninitializedObject(GetTypeFromHandle(typeof(DeviceSlimDto).TypeHandle));
            NoteReaderObject(created, reader);
            o = created;
        }
        return (DeviceSlimDto)o;
    }

    /// <summary>
    /// Writes fields 1 to 3 in a fixed order, each as a varint. All three are written even when
    /// zero, so the reader always receives every field.
    /// </summary>
    private static void SerializeHardwareSetHardwareComponentRelationship(object o, object writer)
    {
        // Only the exact type is accepted. A subclass instance throws here instead of being
        // written as the base shape and losing its extra members.
        if ((object)o.GetType() != (object)GetTypeFromHandle(typeof(HardwareSetHardwareComponentRelationshipDto).TypeHandle))
        {
            ThrowUnexpectedSubtype(GetTypeFromHandle(typeof(HardwareSetHardwareComponentRelationshipDto).TypeHandle), o.GetType());
        }

        int hardwareSetId = GetRelationshipHardwareSetId(o);
        WriteFieldHeader(1, WireType.Variant, writer);
        ProtoWriter.WriteInt32(hardwareSetId, (ProtoWriter)writer);

        int hardwareComponentId = GetRelationshipHardwareComponentId(o);
        WriteFieldHeader(2, WireType.Variant, writer);
        WriteInt32(hardwareComponentId, writer);

        int key = GetBaseKey(o);
        WriteFieldHeader(3, WireType.Variant, writer);
        WriteInt32(key, writer);
    }

    /// <summary>
    /// Follows the same lazy-create and skip-unknown pattern as the device reader. Field numbers 1,
    /// 2 and 3 match the order used by the serializer above.
    /// </summary>
    private static HardwareSetHardwareComponentRelationshipDto DeserializeHardwareSetHardwareComponentRelationship(object o, object reader)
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
                        HardwareSetHardwareComponentRelationshipDto created = (HardwareSetHardwareComponentRelationshipDto)CreateUninitializedObject(GetTypeFromHandle(typeof(HardwareSetHardwareComponentRelationshipDto).TypeHandle));
                        ProtoReader.NoteObject(created, (ProtoReader)reader);
                        o = created;
                    }
                    int hardwareSetId = ReadInt322(reader);
                    ((HardwareSetHardwareComponentRelationshipDto)o).HardwareSetId = hardwareSetId;
                    break;
                }
                case 2:
                {
                    if (o == null)
                    {
                        HardwareSetHardwareComponentRelationshipDto created = (HardwareSetHardwareComponentRelationshipDto)CreateUninitializedObject(GetTypeFromHandle(typeof(HardwareSetHardwareComponentRelationshipDto).TypeHandle));
                        NoteReaderObject(created, reader);
                        o = created;
                    }
                    int hardwareComponentId = ReadInt322(reader);
                    SetRelationshipHardwareComponentId(o, hardwareComponentId);
                    break;
                }
                case 3:
                {
                    if (o == null)
                    {
                        HardwareSetHardwareComponentRelationshipDto created = (HardwareSetHardwareComponentRelationshipDto)CreateUninitializedObject(GetTypeFromHandle(typeof(HardwareSetHardwareComponentRelationshipDto).TypeHandle));
                        ProtoReader.NoteObject(created, (ProtoReader)reader);
                        o = created;
                    }
                    // Field 3 carries the key inherited from DtoBase, mirroring GetBaseKey on the
                    // write side.
                    int key = ((ProtoReader)reader).ReadInt32();
                    ((DtoBase)o).Key = key;
                    break;
                }
                default:
                {
                    if (o == null)
                    {
                        HardwareSetHardwareComponentRelationshipDto created = (HardwareSetHardwareComponentRelationshipDto)CreateUninitializedObject(GetTypeFromHandle(typeof(HardwareSetHardwareComponentRelationshipDto).TypeHandle));
                        NoteReaderObject(created, reader);
                        o = created;
                    }
                    SkipReaderField(reader);
                    break;
                }
            }
        }

        if (o == null)
        {
            HardwareSetHardwareComponentRelationshipDto created = (HardwareSetHardwareComponentRelationshipDto)CreateUninitializedObject(GetTypeFromHandle(typeof(HardwareSetHardwareComponentRelationshipDto).TypeHandle));
            NoteReaderObject(created, reader);
            o = created;
        }
        return (HardwareSetHardwareComponentRelationshipDto)o;
    }

    /// <summary>
    /// Writes fields 1 to 9 in ascending order. Null strings and empty nullable values are left out
    /// entirely. On read they therefore leave the target member unchanged rather than setting it to
    /// null.
    /// </summary>
    private static void SerializeHardwareSetSlimDto(object o, object writer)
    {
        if ((object)o.GetType() != (object)GetTypeFromHandle(typeof(HardwareSetSlimDto).TypeHandle))
        {
            ThrowUnexpectedSubtype(GetTypeFromHandle(typeof(HardwareSetSlimDto).TypeHandle), o.GetType());
        }

        object name = GetHardwareSetSlimName(o);
        // Omitting a null name means field 1 may be missing. Readers must not assume any field is
        // present.
        if (name != null)
        {
            ProtoWriter.WriteFieldHeader(1, WireType.String, (ProtoWriter)writer);
            ProtoWriter.WriteString((string)name, (ProtoWriter)writer);
        }

        int? hardwareSetType = ((HardwareSetSlimDto)o).HardwareSetType;
        // Only the value is sent, never a null marker. An absent field 2 is how "no type" is
        // represented.
        if (hardwareSetType.HasValue)
        {
            WriteFieldHeader(2, WireType.Variant, writer);
            WriteInt32(hardwareSetType.GetValueOrDefault(), writer);
        }

        string hardwareSetUId = ((HardwareSetSlimDto)o).HardwareSetUId;
        if (hardwareSetUId != null)
        {
            WriteFieldHeader(3, WireType.String, writer);
            ProtoWriter.WriteString(hardwareSetUId, (ProtoWriter)writer);
        }

        int? deviceId = ((HardwareSetSlimDto)o).DeviceId;
        if (deviceId.HasValue)
        {
            ProtoWriter.WriteFieldHeader(4, WireType.Variant, (ProtoWriter)writer);
            WriteInt32(deviceId.GetValueOrDefault(), writer);
        }

        // Fields 5, 6, 7 and 9 are written unconditionally, so default values such as false, an
        // empty Guid or a key of 0 still appear on the wire.
        bool isActive = GetIsActive(o);
        WriteFieldHeader(5, WireType.Variant, writer);
        WriteBoolean(isActive, writer);

        Guid guid = GetStandardGuid(o);
        // The Guid uses a length-delimited header because BclHelpers writes it as a nested value
        // rather than a varint.
        WriteFieldHeader(6, WireType.String, writer);
        BclHelpers.WriteGuid(guid, (ProtoWriter)writer);

        bool isDeleted = GetIsDeleted(o);
        WriteFieldHeader(7, WireType.Variant, writer);
        WriteBoolean(isDeleted, writer);

        DateTime? deletionDate = ((DtoStandardBase)o).DeletionDate;
        if (deletionDate.HasValue)
        {
            // The DateTime is also length-delimited, which matches ReadDateTime on the device read
            // path for field 8.
            WriteFieldHeader(8, WireType.String, writer);
            WriteDateTime(deletionDate.GetValueOrDefault(), writer);
        }

        int key = ((DtoBase)o).Key;
        ProtoWriter.WriteFieldHeader(9, WireType.Variant, (ProtoWriter)writer);
        ProtoWriter.WriteInt32(key, (ProtoWriter)writer);
    }
}
