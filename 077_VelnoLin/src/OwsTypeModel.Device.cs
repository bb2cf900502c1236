using System;
using System.Collections;
using System.Collections.Generic;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using ProtoBuf;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : TypeModel
{
    /// <summary>
    /// Reads one DeviceDto from the stream; o may be null, and the instance is only created once a
    /// field arrives or the loop ends, so an empty message still yields a DeviceDto.
    /// </summary>
    private static DeviceDto ReadDeviceDto(object o, object s)
    {
        ProtoReader source = (ProtoReader)s;
        int fieldNumber;
        while ((fieldNumber = ReadFieldHeader2(s)) > 0)
        {
            if (o == null)
            {
                // Created without running a constructor, so field initializers and constructor
                // defaults do not apply.
                DeviceDto created = (DeviceDto)BclHelpers.GetUninitializedObject(typeof(DeviceDto));
                // Registered with the reader before any field is read so that references back to
                // this object resolve to it.
                ProtoReader.NoteObject(created, source);
                o = created;
            }

            switch (fieldNumber)
            {
                // Null strings are skipped so that an absent value leaves the current field
                // untouched rather than overwriting it with null.
                case 1:
                {
                    string uid = (string)ReadString2(s);
                    if (uid != null)
                    {
                        SetDeviceUid(o, uid);
                    }
                    break;
                }

                case 2:
                {
                    string deviceType = (string)ReadString2(s);
                    if (deviceType != null)
                    {
                        ((DeviceDto)o).DeviceType = deviceType;
                    }
                    break;
                }

                case 3:
                {
                    // Items are appended to any existing list, so repeated field 3 entries
                    // accumulate rather than replace.
                    IList<HardwareSetDto> hardwareSets = ((DeviceDto)o).HardwareSets;
                    IList<HardwareSetDto> list = hardwareSets;
                    if (list == null)
                    {
                        list = new List<HardwareSetDto>();
                    }
                    int listField = GetReaderFieldNumber(s);
                    // Consecutive field 3 entries are read in one pass until the next header has a
                    // different number.
                    do
                    {
                        SubItemToken token = ProtoReader.StartSubItem(source);
                        HardwareSetDto item = (HardwareSetDto)ForwardReadDtoBase(null, s);
                        ProtoReader.EndSubItem(token, source);
                        list.Add(item);
                    }
                    while (TryReadFieldHeader2(s, listField));
                    // The property is assigned only when a new list was built, so an existing list
                    // is kept and simply extended.
                    if (hardwareSets != list)
                    {
                        ((DeviceDto)o).HardwareSets = list;
                    }
                    break;
                }

                case 4:
                {
                    string name = (string)ReadString2(s);
                    if (name != null)
                    {
                        SetDeviceName(o, name);
                    }
                    break;
                }

                case 5:
                {
                    string location = source.ReadString();
                    if (location != null)
                    {
                        SetDeviceLocation(o, location);
                    }
                    break;
                }

                case 6:
                    SetIsActive(o, ReadBoolean2(s));
                    break;

                case 7:
                    SetStandardGuid(o, ReadGuid(s));
                    break;

                case 8:
                    SetStandardIsDeleted(o, ReadBoolean2(s));
                    break;

                // Any field 9 sets a value, so a deletion date is never read back as null once
                // this field is present.
                case 9:
                    ((DtoStandardBase)o).DeletionDate = new DateTime?(ReadDateTime(s));
                    break;

                case 10:
                    SetBaseKey(o, ReadInt322(s));
                    break;

                // Unknown field numbers are skipped, so messages with extra fields still read.
                default:
                    SkipReaderField(s);
                    break;
            }
        }

        // Reached when no fields were read; an empty message still returns a new DeviceDto rather
        // than null.
        if (o == null)
        {
            DeviceDto created = (DeviceDto)BclHelpers.GetUninitializedObject(typeof(DeviceDto));
            ProtoReader.NoteObject(created, source);
            o = created;
        }
        return (DeviceDto)o;
    }

    /// <summary>
    /// Field numbers here differ from ReadDeviceDto: this record has no hardware sets, so name is 3
    /// and key is 9 instead of 4 and 10.
    /// </summary>
    private static void WriteDeviceSlimDto(object o, object s)
    {
        ProtoWriter dest = (ProtoWriter)s;
        // Only the exact DeviceSlimDto type is accepted; derived types are rejected.
        if (o.GetType() != typeof(DeviceSlimDto))
        {
            ThrowUnexpectedSubtype(typeof(DeviceSlimDto), o.GetType());
        }

        object uid = GetDeviceSlimUid(o);
        if (uid != null)
        {
            WriteFieldHeader(1, WireType.String, s);
            WriteString(uid, s);
        }

        object deviceType = GetDeviceSlimType(o);
        if (deviceType != null)
        {
            WriteFieldHeader(2, WireType.String, s);
            WriteString(deviceType, s);
        }

        string name = ((DeviceSlimDto)o).Name;
        if (name != null)
        {
            WriteFieldHeader(3, WireType.String, s);
            WriteString(name, s);
        }

        object location = GetDeviceSlimLocation(o);
        if (location != null)
        {
            WriteFieldHeader(4, WireType.String, s);
            WriteString(location, s);
        }

        // Active flag, guid, deleted flag and key are always written; only null strings and a
        // missing deletion date are left out.
        bool isActive = GetIsActive(o);
        ProtoWriter.WriteFieldHeader(5, WireType.Variant, dest);
        WriteBoolean(isActive, s);

        Guid guid = ((DtoStandardBase)o).Guid;
        ProtoWriter.WriteFieldHeader(6, WireType.String, dest);
        WriteGuid(guid, s);

        bool isDeleted = GetIsDeleted(o);
        WriteFieldHeader(7, WireType.Variant, s);
        WriteBoolean(isDeleted, s);

        DateTime? deletionDate = ((DtoStandardBase)o).DeletionDate;
        if (deletionDate.HasValue)
        {
            WriteFieldHeader(8, WireType.String, s);
            BclHelpers.WriteDateTime(deletionDate.GetValueOrDefault(), dest);
        }

        int key = GetBaseKey(o);
        WriteFieldHeader(9, WireType.Variant, s);
        ProtoWriter.WriteInt32(key, dest);
    }
}
