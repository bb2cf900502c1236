using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using ProtoBuf;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : TypeModel
{
    /// <summary>
    /// Writes a HardwareComponentDto as protobuf fields 1 to 9. Field numbers here must match the
    /// cases in ReadHardwareComponent, or values land in the wrong properties on read.
    /// </summary>
    private static void WriteHardwareComponent(object o, object @as)
    {
        // Only the exact type is accepted; a subclass would lose its extra members, so it is
        // rejected instead of silently truncated.
        if ((object)o.GetType() != (object)typeof(HardwareComponentDto))
        {
            ThrowUnexpectedSubtype(GetTypeFromHandle(typeof(HardwareComponentDto).TypeHandle), o.GetType());
        }

        object name = GetHardwareComponentName(o);
        // Null strings are omitted entirely, so they read back as null rather than as an empty
        // string.
        if (name != null)
        {
            WriteFieldHeader(1, WireType.String, @as);
            WriteString(name, @as);
        }

        object serialNumber = GetHardwareComponentSerialNumber(o);
        if (serialNumber != null)
        {
            WriteFieldHeader(2, WireType.String, @as);
            ProtoWriter.WriteString((string)serialNumber, (ProtoWriter)@as);
        }

        string componentType = ((HardwareComponentDto)o).ComponentType;
        if (componentType != null)
        {
            WriteFieldHeader(3, WireType.String, @as);
            WriteString((object)componentType, @as);
        }

        IList<HardwareSetDto> hardwareSets = ((HardwareComponentDto)o).HardwareSets;
        if (hardwareSets != null)
        {
            using (IEnumerator<HardwareSetDto> enumerator = hardwareSets.GetEnumerator())
            {
                while (AdvanceEnumerator((object)enumerator))
                {
                    HardwareSetDto hardwareSet = enumerator.Current;
                    // Each hardware set is written as its own length-delimited field 4 entry; an
                    // empty or null list writes nothing for field 4.
                    WriteFieldHeader(4, WireType.String, @as);
                    SubItemToken token = StartWriterSubItem((object)hardwareSet, @as);
                    ForwardWriteDtoBase((object)hardwareSet, @as);
                    ProtoWriter.EndSubItem(token, (ProtoWriter)@as);
                }
            }
        }

        // Booleans, the Guid and the key are always written, even at default values, so a reader
        // receives them explicitly.
        bool isActive = GetIsActive(o);
        WriteFieldHeader(5, WireType.Variant, @as);
        WriteBoolean(isActive, @as);

        Guid guid = GetStandardGuid(o);
        WriteFieldHeader(6, WireType.String, @as);
        WriteGuid(guid, @as);

        bool isDeleted = GetIsDeleted(o);
        WriteFieldHeader(7, WireType.Variant, @as);
        ProtoWriter.WriteBoolean(isDeleted, (ProtoWriter)@as);

        DateTime? deletionDate = ((DtoStandardBase)o).DeletionDate;
        // A missing deletion date writes no field 8, leaving DeletionDate null on read.
        if (deletionDate.HasValue)
        {
            DateTime value = deletionDate.GetValueOrDefault();
            ProtoWriter.WriteFieldHeader(8, WireType.String, (ProtoWriter)@as);
            WriteDateTime(value, @as);
        }

        int key = GetBaseKey(o);
        WriteFieldHeader(9, WireType.Variant, @as);
        WriteInt32(key, @as);
    }

    /// <summary>
    /// Rebuilds a HardwareComponentDto from a protobuf stream, filling the object passed in o or
    /// creating one on the first field read. The result is never null: an empty message still
    /// yields an uninitialized instance.
    /// </summary>
    private static HardwareComponentDto ReadHardwareComponent(object o, object @as)
    {
        int fieldNumber;
        string text;
        while ((fieldNumber = ReadFieldHeader2(@as)) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    // Every case creates the instance lazily and registers it with the reader
                    // before reading its value, so the object exists and is known to the reader
                    // however the fields are ordered.
                    if (o == null)
                    {
                        HardwareComponentDto created = (HardwareComponentDto)CreateUninitializedObject(GetTypeFromHandle(typeof(HardwareComponentDto).TypeHandle));
                        NoteReaderObject((object)created, @as);
                        o = created;
                    }

                    text = (string)ReadString2(@as);
                    if (text != null)
                    {
                        SetHardwareComponentName(o, (object)text);
                    }
                    break;

                case 2:
                    if (o == null)
                    {
                        HardwareComponentDto created = (HardwareComponentDto)CreateUninitializedObject(GetTypeFromHandle(typeof(HardwareComponentDto).TypeHandle));
                        NoteReaderObject((object)created, @as);
                        o = created;
                    }

                    text = (string)ReadString2(@as);
                    if (text != null)
                    {
                        SetHardwareComponentSerialNumber(o, (object)text);
                    }
                    break;

                case 3:
                    if (o == null)
                    {
                        HardwareComponentDto created = (HardwareComponentDto)CreateUninitializedObject(typeof(HardwareComponentDto));
                        NoteReaderObject((object)created, @as);
                        o = created;
                    }

                    text = ((ProtoReader)@as).ReadString();
                    if (text != null)
                    {
                        SetHardwareComponentType(o, (object)text);
                    }
                    break;

                case 4:
                    {
                        if (o == null)
                        {
                            HardwareComponentDto created = (HardwareComponentDto)CreateUninitializedObject(typeof(HardwareComponentDto));
                            ProtoReader.NoteObject((object)created, (ProtoReader)@as);
                            o = created;
                        }

                        IList<HardwareSetDto> hardwareSets = ((HardwareComponentDto)o).HardwareSets;
                        IList<HardwareSetDto> originalSets = hardwareSets;
                        if (hardwareSets == null)
                        {
                            hardwareSets = new List<HardwareSetDto>();
                        }

                        int listFieldNumber = ((ProtoReader)@as).FieldNumber;
                        // Consecutive entries with the same field number are consumed in one pass,
                        // so a run of repeated hardware-set fields becomes one batch of Add calls
                        // rather than one switch pass per item.
                        do
                        {
                            IList<HardwareSetDto> target = hardwareSets;
                            SubItemToken token = StartReaderSubItem(@as);
                            // Each hardware set is read into a fresh instance (null passed in), so
                            // existing elements of the list are never merged with incoming data.
                            HardwareSetDto hardwareSet = (HardwareSetDto)ForwardReadDtoBase((object)null, @as);
                            EndReaderSubItem(token, @as);
                            target.Add(hardwareSet);
                        }
                        while (TryReadFieldHeader2(@as, listFieldNumber));

                        // The list is assigned back only when a new one was created here; when the
                        // DTO already held a list, items were appended to it in place and no
                        // assignment is needed.
                        IList<HardwareSetDto> replacement = (object)originalSets != (object)hardwareSets ? hardwareSets : null;
                        if (replacement != null)
                        {
                            ((HardwareComponentDto)o).HardwareSets = replacement;
                        }
                        break;
                    }

                case 5:
                    if (o == null)
                    {
                        HardwareComponentDto created = (HardwareComponentDto)CreateUninitializedObject(GetTypeFromHandle(typeof(HardwareComponentDto).TypeHandle));
                        NoteReaderObject((object)created, @as);
                        o = created;
                    }

                    ((ActiveDtoStandardBase)o).IsActive = ReadBoolean2(@as);
                    break;

                case 6:
                    if (o == null)
                    {
                        HardwareComponentDto created = (HardwareComponentDto)CreateUninitializedObject(GetTypeFromHandle(typeof(HardwareComponentDto).TypeHandle));
                        NoteReaderObject((object)created, @as);
                        o = created;
                    }

                    ((DtoStandardBase)o).Guid = ReadGuid(@as);
                    break;

                case 7:
                    if (o == null)
                    {
                        HardwareComponentDto created = (HardwareComponentDto)CreateUninitializedObject(GetTypeFromHandle(typeof(HardwareComponentDto).TypeHandle));
                        ProtoReader.NoteObject((object)created, (ProtoReader)@as);
                        o = created;
                    }

                    ((DtoStandardBase)o).IsDeleted = ReadBoolean2(@as);
                    break;

                case 8:
                    if (o == null)
                    {
                        HardwareComponentDto created = (HardwareComponentDto)CreateUninitializedObject(GetTypeFromHandle(typeof(HardwareComponentDto).TypeHandle));
                        ProtoReader.NoteObject((object)created, (ProtoReader)@as);
                        o = created;
                    }

                    ((DtoStandardBase)o).DeletionDate = new DateTime?(ReadDateTime(@as));
                    break;

                case 9:
                    if (o == null)
                    {
                        HardwareComponentDto created = (HardwareComponentDto)CreateUninitializedObject(GetTypeFromHandle(typeof(HardwareComponentDto).TypeHandle));
                        NoteReaderObject((object)created, @as);
                        o = created;
                    }

                    SetBaseKey(o, ReadInt322(@as));
                    break;

                // Unknown field numbers are skipped, not rejected, so messages carrying extra
                // fields can still be read.
                default:
                    if (o == null)
                    {
                        HardwareComponentDto created = (HardwareComponentDto)CreateUninitializedObject(GetTypeFromHandle(typeof(HardwareComponentDto).TypeHandle));
                        NoteReaderObject((object)created, @as);
                        o = created;
                    }

                    ((ProtoReader)@as).SkipField();
                    break;
            }
        }

        // Covers a message with no fields at all, which would otherwise return null.
        if (o == null)
        {
            HardwareComponentDto created = (HardwareComponentDto)BclHelpers.GetUninitializedObject(GetTypeFromHandle(typeof(HardwareComponentDto).TypeHandle));
            NoteReaderObject((object)created, @as);
            o = created;
        }

        return (HardwareComponentDto)o;
    }

    /// <summary>
    /// Writes the slim form, which has no hardware sets, so the fields after ComponentType shift
    /// down by one: IsActive is 4, Guid 5, IsDeleted 6, DeletionDate 7 and the key 8. These numbers
    /// differ from the full form and must not be mixed with ReadHardwareComponent.
    /// </summary>
    private static void WriteHardwareComponentSlim(object o, object @as)
    {
        // Exact type match only; a derived slim type is rejected so no data is silently dropped.
        if ((object)o.GetType() != (object)GetTypeFromHandle(typeof(HardwareComponentSlimDto).TypeHandle))
        {
            ThrowUnexpectedSubtype(typeof(HardwareComponentSlimDto), o.GetType());
        }

        string name = ((HardwareComponentSlimDto)o).Name;
        if (name != null)
        {
            WriteFieldHeader(1, WireType.String, @as);
            WriteString((object)name, @as);
        }

        object serialNumber = GetHardwareComponentSlimSerialNumber(o);
        if (serialNumber != null)
        {
            WriteFieldHeader(2, WireType.String, @as);
            WriteString(serialNumber, @as);
        }

        string componentType = ((HardwareComponentSlimDto)o).ComponentType;
        if (componentType != null)
        {
            WriteFieldHeader(3, WireType.String, @as);
            ProtoWriter.WriteString(componentType, (ProtoWriter)@as);
        }

        bool isActive = GetIsActive(o);
        WriteFieldHeader(4, WireType.Variant, @as);
        ProtoWriter.WriteBoolean(isActive, (ProtoWriter)@as);

        Guid guid = ((DtoStandardBase)o).Guid;
        WriteFieldHeader(5, WireType.String, @as);
        WriteGuid(guid, @as);

        bool isDeleted = GetIsDeleted(o);
        WriteFieldHeader(6, WireType.Variant, @as);
        WriteBoolean(isDeleted, @as);

        DateTime? deletionDate = ((DtoStandardBase)o).DeletionDate;
        // Field 7 is emitted only when a deletion date exists; a null date produces no bytes.
        if (deletionDate.HasValue)
        {
            DateTime value = deletionDate.GetValueOrDefault();
            WriteFieldHeader(7, WireType.String, @as);
            WriteDateTime(value, @as);
        }

        int key = GetBaseKey(o);
        WriteFieldHeader(8, WireType.Variant, @as);
        WriteInt32(key, @as);
    }
}
