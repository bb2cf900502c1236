using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using ProtoBuf;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf;

/// <summary>
/// Represents an optimized type model for Ows specific data transfer objects.
/// </summary>
public sealed partial class OwsTypeModel : TypeModel
{
    private static HardwareSetDto ReadHardwareSet(object o, object reader)
    {
        int fieldNumber;
        while ((fieldNumber = ((ProtoReader)reader).ReadFieldHeader()) > 0)
        {
            // The object is created lazily on the first field so that a caller-supplied instance
            // is reused; noting it with the reader lets later references in the stream resolve to
            // it.
            if (o == null)
            {
                o = CreateUninitializedObject(GetTypeFromHandle(typeof(HardwareSetDto).TypeHandle));
                NoteReaderObject(o, reader);
            }

            switch (fieldNumber)
            {
                case 1:
                {
                    string name = (string)ReadString2(reader);
                    // Null strings are skipped so an absent value does not clear one already set.
                    if (name != null)
                    {
                        SetHardwareSetName(o, name);
                    }

                    break;
                }
                case 2:
                {
                    // The current device is passed in so that a repeated field 2 merges into the
                    // same device instead of discarding what was read before.
                    object existingDevice = GetHardwareSetDevice(o);
                    SubItemToken deviceToken = ProtoReader.StartSubItem((ProtoReader)reader);
                    DeviceDto device = (DeviceDto)ReadDtoBase(existingDevice, reader);
                    EndReaderSubItem(deviceToken, reader);
                    // A null result leaves any existing device untouched.
                    if (device != null)
                    {
                        SetHardwareSetDevice(o, device);
                    }

                    break;
                }
                case 3:
                {
                    IList<HardwareComponentDto> components = ((HardwareSetDto)o).Components;
                    IList<HardwareComponentDto> originalComponents = components;
                    if (components == null)
                    {
                        components = new List<HardwareComponentDto>();
                    }

                    int componentField = GetReaderFieldNumber(reader);
                    // A packed-free repeated field arrives as consecutive entries with the same
                    // field number; the loop keeps consuming items while the next header repeats
                    // that number.
                    do
                    {
                        SubItemToken componentToken = ProtoReader.StartSubItem((ProtoReader)reader);
                        HardwareComponentDto component = (HardwareComponentDto)ForwardReadDtoBase(null, reader);
                        EndReaderSubItem(componentToken, reader);
                        components.Add(component);
                    }
                    while (TryReadFieldHeader2(reader, componentField));

                    // The list is assigned back only when a new one had to be created, so an
                    // existing list on the object is appended to in place rather than replaced.
                    if (!ReferenceEquals(originalComponents, components))
                    {
                        ((HardwareSetDto)o).Components = components;
                    }

                    break;
                }
                case 4:
                {
                    IList<QualityCheckDto> qualityChecks = ((HardwareSetDto)o).QualityChecks;
                    IList<QualityCheckDto> originalQualityChecks = qualityChecks;
                    if (qualityChecks == null)
                    {
                        qualityChecks = new List<QualityCheckDto>();
                    }

                    int qualityCheckField = GetReaderFieldNumber(reader);
                    do
                    {
                        SubItemToken qualityCheckToken = StartReaderSubItem(reader);
                        QualityCheckDto qualityCheck = (QualityCheckDto)ForwardReadDtoBase(null, reader);
                        ProtoReader.EndSubItem(qualityCheckToken, (ProtoReader)reader);
                        qualityChecks.Add(qualityCheck);
                    }
                    while (TryReadFieldHeader2(reader, qualityCheckField));

                    if (!ReferenceEquals(originalQualityChecks, qualityChecks))
                    {
                        ((HardwareSetDto)o).QualityChecks = qualityChecks;
                    }

                    break;
                }
                case 5:
                    ((HardwareSetDto)o).HardwareSetType = ReadInt322(reader);
                    break;
                case 6:
                {
                    string uid = (string)ReadString2(reader);
                    if (uid != null)
                    {
                        SetHardwareSetUId(o, uid);
                    }

                    break;
                }
                case 7:
                    ((ActiveDtoStandardBase)o).IsActive = ReadBoolean2(reader);
                    break;
                case 8:
                    SetStandardGuid(o, ReadGuid(reader));
                    break;
                case 9:
                    ((DtoStandardBase)o).IsDeleted = ReadBoolean2(reader);
                    break;
                case 10:
                    ((DtoStandardBase)o).DeletionDate = ReadDateTime(reader);
                    break;
                case 11:
                    SetBaseKey(o, ((ProtoReader)reader).ReadInt32());
                    break;
                default:
                    // Unknown field numbers are skipped, which keeps older readers working against
                    // data with added fields.
                    SkipReaderField(reader);
                    break;
            }
        }

        // An empty message still yields an instance, so callers never receive null for a present
        // sub-message with no fields.
        if (o == null)
        {
            o = CreateUninitializedObject(GetTypeFromHandle(typeof(HardwareSetDto).TypeHandle));
            ProtoReader.NoteObject(o, (ProtoReader)reader);
        }

        return (HardwareSetDto)o;
    }

    private static void WriteDevice(object o, object writer)
    {
        // Only the exact DeviceDto type is accepted; a derived type would lose its extra members,
        // so it is rejected rather than written as a plain device.
        if (o.GetType() != GetTypeFromHandle(typeof(DeviceDto).TypeHandle))
        {
            ThrowUnexpectedSubtype(GetTypeFromHandle(typeof(DeviceDto).TypeHandle), o.GetType());
        }

        DeviceDto device = (DeviceDto)o;

        string deviceUid = device.DeviceUid;
        if (deviceUid != null)
        {
            // Field numbers here differ from those of a hardware set; the device writer and reader
            // must agree on this numbering, so renumbering breaks existing data.
            WriteFieldHeader(1, WireType.String, writer);
            WriteString(deviceUid, writer);
        }

        string deviceType = device.DeviceType;
        if (deviceType != null)
        {
            WriteFieldHeader(2, WireType.String, writer);
            ProtoWriter.WriteString(deviceType, (ProtoWriter)writer);
        }

        IList<HardwareSetDto> hardwareSets = device.HardwareSets;
        if (hardwareSets != null)
        {
            // Each hardware set is framed as a length-delimited sub-item under field 3, one header
            // per element.
            IEnumerator<HardwareSetDto> enumerator = hardwareSets.GetEnumerator();
            try
            {
                while (AdvanceEnumerator(enumerator))
                {
                    HardwareSetDto hardwareSet = enumerator.Current;
                    WriteFieldHeader(3, WireType.String, writer);
                    SubItemToken token = StartWriterSubItem(hardwareSet, writer);
                    ForwardWriteDtoBase(hardwareSet, writer);
                    ProtoWriter.EndSubItem(token, (ProtoWriter)writer);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    DisposeObject(enumerator);
                }
            }
        }

        string name = device.Name;
        if (name != null)
        {
            WriteFieldHeader(4, WireType.String, writer);
            WriteString(name, writer);
        }

        object location = GetDeviceLocation(o);
        if (location != null)
        {
            ProtoWriter.WriteFieldHeader(5, WireType.String, (ProtoWriter)writer);
            WriteString(location, writer);
        }

        // Active flag, identifier, deletion flag and key are written unconditionally, even at
        // their default values, while strings, lists and the date are omitted when null.
        bool isActive = GetIsActive(o);
        WriteFieldHeader(6, WireType.Variant, writer);
        WriteBoolean(isActive, writer);

        Guid standardGuid = GetStandardGuid(o);
        WriteFieldHeader(7, WireType.String, writer);
        WriteGuid(standardGuid, writer);

        bool isDeleted = GetIsDeleted(o);
        WriteFieldHeader(8, WireType.Variant, writer);
        ProtoWriter.WriteBoolean(isDeleted, (ProtoWriter)writer);

        DateTime? deletionDate = ((DtoStandardBase)o).DeletionDate;
        // A missing deletion date writes nothing, so on reading the property stays at whatever the
        // object already holds.
        if (deletionDate.HasValue)
        {
            ProtoWriter.WriteFieldHeader(9, WireType.String, (ProtoWriter)writer);
            BclHelpers.WriteDateTime(deletionDate.GetValueOrDefault(), (ProtoWriter)writer);
        }

        int baseKey = GetBaseKey(o);
        WriteFieldHeader(10, WireType.Variant, writer);
        ProtoWriter.WriteInt32(baseKey, (ProtoWriter)writer);
    }
}
