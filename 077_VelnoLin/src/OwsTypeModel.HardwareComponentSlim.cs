using System;
using ProtoBuf.Meta;
using System.Collections.Generic;
using ProtoBuf;
using VelnoLin.Data.Dto.Protobuf.Contracts;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : ProtoBuf.Meta.TypeModel
{
    /// <summary>
    /// Reads fields until the header reader returns zero or less; a non-null value is filled in
    /// place, otherwise one instance is created on the first field.
    /// </summary>
    private static VelnoLin.Data.Dto.HardwareComponentSlimDto DeserializeHardwareComponentSlimDto(object value, object reader)
    {
        int field;
        while ((field = ReadFieldHeader2(reader)) > 0)
        {
            // The object is created lazily so an empty message and a populated one take the same
            // path; it is noted with the reader before any field is set, so references back to it
            // can resolve.
            if (value == null)
            {
                var created = (VelnoLin.Data.Dto.HardwareComponentSlimDto)CreateUninitializedObject(GetTypeFromHandle(typeof(VelnoLin.Data.Dto.HardwareComponentSlimDto).TypeHandle));
                NoteReaderObject((object)created, reader);
                value = created;
            }

            switch (field)
            {
                case 1:
                {
                    string name = (string)ReadString2(reader);
                    // A null string leaves the existing property untouched rather than clearing
                    // it.
                    if (name != null)
                    {
                        ((VelnoLin.Data.Dto.HardwareComponentSlimDto)value).Name = name;
                    }
                    break;
                }
                case 2:
                {
                    string serialNumber = (string)ReadString2(reader);
                    if (serialNumber != null)
                    {
                        SetHardwareComponentSlimSerialNumber(value, (object)serialNumber);
                    }
                    break;
                }
                case 3:
                {
                    string componentType = (string)ReadString2(reader);
                    if (componentType != null)
                    {
                        SetHardwareComponentSlimType(value, (object)componentType);
                    }
                    break;
                }
                case 4:
                    SetIsActive(value, ReadBoolean2(reader));
                    break;
                case 5:
                    SetStandardGuid(value, ReadGuid(reader));
                    break;
                case 6:
                    SetStandardIsDeleted(value, ReadBoolean2(reader));
                    break;
                case 7:
                    ((VelnoLin.Data.Dto.Base.DtoStandardBase)value).DeletionDate = new Nullable<DateTime>(ReadDateTime(reader));
                    break;
                case 8:
                    SetBaseKey(value, ReadInt322(reader));
                    break;
                default:
                    // Unknown field numbers are skipped, so newer writers can add fields without
                    // breaking this reader.
                    SkipReaderField(reader);
                    break;
            }
        }

        // Reached when the stream held no fields at all; the caller still gets a non-null instance
        // with no constructor run.
        if (value == null)
        {
            var created = (VelnoLin.Data.Dto.HardwareComponentSlimDto)ProtoBuf.BclHelpers.GetUninitializedObject(GetTypeFromHandle(typeof(VelnoLin.Data.Dto.HardwareComponentSlimDto).TypeHandle));
            ProtoBuf.ProtoReader.NoteObject((object)created, (ProtoBuf.ProtoReader)reader);
            value = created;
        }

        return (VelnoLin.Data.Dto.HardwareComponentSlimDto)value;
    }

    private static void SerializeHardwareSetDto(object value, object writer)
    {
        // Only the exact type is accepted; a subclass would lose its extra members, so it is
        // rejected instead of written silently.
        if ((object)value.GetType() != (object)GetTypeFromHandle(typeof(VelnoLin.Data.Dto.HardwareSetDto).TypeHandle))
        {
            ThrowUnexpectedSubtype(GetTypeFromHandle(typeof(VelnoLin.Data.Dto.HardwareSetDto).TypeHandle), value.GetType());
        }

        var hardwareSet = (VelnoLin.Data.Dto.HardwareSetDto)value;

        string name = hardwareSet.Name;
        if (name != null)
        {
            WriteFieldHeader(1, WireType.String, writer);
            WriteString((object)name, writer);
        }

        // The device and each component are written as length-prefixed sub-items, so the token
        // from the start call must be ended after the body is written.
        object device = GetHardwareSetDevice(value);
        if (device != null)
        {
            WriteFieldHeader(2, WireType.String, writer);
            SubItemToken deviceToken = StartWriterSubItem(device, writer);
            ForwardWriteDtoBase(device, writer);
            ProtoBuf.ProtoWriter.EndSubItem(deviceToken, (ProtoBuf.ProtoWriter)writer);
        }

        IList<HardwareComponentDto> components = hardwareSet.Components;
        if (components != null)
        {
            IEnumerator<HardwareComponentDto> componentEnumerator = components.GetEnumerator();
            // The enumerator is disposed even if writing an item throws.
            try
            {
                while (AdvanceEnumerator((object)componentEnumerator))
                {
                    HardwareComponentDto component = componentEnumerator.Current;
                    // Each list element repeats field number 3, and a null or empty list writes
                    // nothing; a reader rebuilds the list by appending per occurrence.
                    WriteFieldHeader(3, WireType.String, writer);
                    SubItemToken componentToken = StartWriterSubItem((object)component, writer);
                    ForwardWriteDtoBase((object)component, writer);
                    EndWriterSubItem(componentToken, writer);
                }
            }
            finally
            {
                if (componentEnumerator != null)
                {
                    DisposeObject((object)componentEnumerator);
                }
            }
        }

        IList<QualityCheckDto> qualityChecks = hardwareSet.QualityChecks;
        if (qualityChecks != null)
        {
            IEnumerator<QualityCheckDto> qualityCheckEnumerator = qualityChecks.GetEnumerator();
            try
            {
                while (AdvanceEnumerator((object)qualityCheckEnumerator))
                {
                    QualityCheckDto qualityCheck = qualityCheckEnumerator.Current;
                    WriteFieldHeader(4, WireType.String, writer);
                    SubItemToken qualityCheckToken = StartWriterSubItem((object)qualityCheck, writer);
                    WriteDtoBase((object)qualityCheck, writer);
                    EndWriterSubItem(qualityCheckToken, writer);
                }
            }
            finally
            {
                if (qualityCheckEnumerator != null)
                {
                    DisposeObject((object)qualityCheckEnumerator);
                }
            }
        }

        int? hardwareSetType = hardwareSet.HardwareSetType;
        // A null type writes no field at all, which a reader sees as absent rather than zero.
        if (hardwareSetType.HasValue)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(5, WireType.Variant, (ProtoBuf.ProtoWriter)writer);
            WriteInt32(hardwareSetType.GetValueOrDefault(), writer);
        }

        object uid = GetHardwareSetUId(value);
        if (uid != null)
        {
            WriteFieldHeader(6, WireType.String, writer);
            WriteString(uid, writer);
        }

        // Flags, guid and key are always written, even at default values, so these fields are
        // present in every message.
        bool isActive = GetIsActive(value);
        WriteFieldHeader(7, WireType.Variant, writer);
        WriteBoolean(isActive, writer);

        Guid standardGuid = GetStandardGuid(value);
        WriteFieldHeader(8, WireType.String, writer);
        WriteGuid(standardGuid, writer);

        bool isDeleted = GetIsDeleted(value);
        WriteFieldHeader(9, WireType.Variant, writer);
        WriteBoolean(isDeleted, writer);

        // The deletion date is written only when set, mirroring the reader that turns any field 10
        // into a non-null date.
        DateTime? deletionDate = ((VelnoLin.Data.Dto.Base.DtoStandardBase)value).DeletionDate;
        if (deletionDate.HasValue)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(10, WireType.String, (ProtoBuf.ProtoWriter)writer);
            WriteDateTime(deletionDate.GetValueOrDefault(), writer);
        }

        int baseKey = GetBaseKey(value);
        WriteFieldHeader(11, WireType.Variant, writer);
        WriteInt32(baseKey, writer);
    }
}
