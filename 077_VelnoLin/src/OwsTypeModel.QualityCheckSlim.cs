namespace VelnoLin.Data.Serialization.Protobuf;

/// <summary>
/// Provides serializers for Protobuf compliant types
/// </summary>
public sealed partial class OwsTypeModel : ProtoBuf.Meta.TypeModel
{
    /// <summary>
    /// Reads one PatientSliderData message field by field until ReadFieldHeader2 returns 0 at the
    /// end of the message. The instance is created without running a constructor, so any field
    /// missing from the input keeps its default value (null or 0).
    /// </summary>
    private static global::VelnoLin.Data.Dto.PatientSliderData ReadPatientSliderData(object o, object @as)
    {
        int num;
        string text;
        while ((num = ReadFieldHeader2(@as)) > 0)
        {
            // The object is created only when the first field arrives, so an instance passed in by
            // the caller is filled in place rather than replaced.
            if (o == null)
            {
                o = CreateUninitializedObject(GetTypeFromHandle(typeof(global::VelnoLin.Data.Dto.PatientSliderData).TypeHandle));
                // Registers the new instance with the reader as soon as it exists, before any of
                // its fields are read.
                NoteReaderObject(o, @as);
            }
            switch (num)
            {
                case 1:
                    text = ((ProtoBuf.ProtoReader)@as).ReadString();
                    if (text != null)
                    {
                        // A null string leaves the existing key untouched rather than clearing it.
                        SetSliderGroupKey(o, text);
                    }
                    break;
                case 2:
                    SetSliderGroupCount(o, ((ProtoBuf.ProtoReader)@as).ReadInt32());
                    break;
                default:
                    // Unknown field numbers are skipped, so input carrying extra fields still
                    // reads.
                    SkipReaderField(@as);
                    break;
            }
        }
        // A message with no fields still produces an instance, so the method never returns null.
        if (o == null)
        {
            o = CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.PatientSliderData));
            NoteReaderObject(o, @as);
        }
        return (global::VelnoLin.Data.Dto.PatientSliderData)o;
    }

    /// <summary>
    /// Reads a QualityCheckSlimDto. Fields 8 to 12 belong to the base types ActiveDtoStandardBase,
    /// DtoStandardBase and DtoBase, which is why those cases cast to the base type.
    /// </summary>
    private static global::VelnoLin.Data.Dto.QualityCheckSlimDto ReadQualityCheckSlimDto(object o, object @as)
    {
        int num;
        string text;
        global::System.Nullable<int> nullable5;
        while ((num = ReadFieldHeader2(@as)) > 0)
        {
            if (o == null)
            {
                o = CreateUninitializedObject(GetTypeFromHandle(typeof(global::VelnoLin.Data.Dto.QualityCheckSlimDto).TypeHandle));
                NoteReaderObject(o, @as);
            }
            switch (num)
            {
                case 1:
                    global::System.DateTime creationDate = ProtoBuf.BclHelpers.ReadDateTime((ProtoBuf.ProtoReader)@as);
                    SetQualityCheckSlimCreationDate(o, creationDate);
                    break;
                case 2:
                    text = (string)ReadString2(@as);
                    if (text != null)
                    {
                        ((global::VelnoLin.Data.Dto.QualityCheckSlimDto)o).Description = text;
                    }
                    break;
                case 3:
                    // Any value that is present becomes a HasValue nullable, even 0. A field that
                    // is absent leaves Interval null, so null and 0 remain different.
                    nullable5 = new global::System.Nullable<int>(((ProtoBuf.ProtoReader)@as).ReadInt32());
                    ((global::VelnoLin.Data.Dto.QualityCheckSlimDto)o).Interval = nullable5;
                    break;
                case 4:
                    text = (string)ReadString2(@as);
                    if (text != null)
                    {
                        ((global::VelnoLin.Data.Dto.QualityCheckSlimDto)o).Comment = text;
                    }
                    break;
                case 5:
                    nullable5 = new global::System.Nullable<int>(ReadInt322(@as));
                    ((global::VelnoLin.Data.Dto.QualityCheckSlimDto)o).HardwareSetId = nullable5;
                    break;
                case 6:
                    nullable5 = new global::System.Nullable<int>(ReadInt322(@as));
                    ((global::VelnoLin.Data.Dto.QualityCheckSlimDto)o).AcceptanceQualityCheckId = nullable5;
                    break;
                case 7:
                    nullable5 = new global::System.Nullable<int>(ReadInt322(@as));
                    ((global::VelnoLin.Data.Dto.QualityCheckSlimDto)o).StandardId = nullable5;
                    break;
                case 8:
                    bool flag2 = ((ProtoBuf.ProtoReader)@as).ReadBoolean();
                    ((global::VelnoLin.Data.Dto.ActiveDtoStandardBase)o).IsActive = flag2;
                    break;
                case 9:
                    global::System.Guid guid = ReadGuid(@as);
                    SetStandardGuid(o, guid);
                    break;
                case 10:
                    bool isDeleted = ReadBoolean2(@as);
                    SetStandardIsDeleted(o, isDeleted);
                    break;
                case 11:
                    // DeletionDate stays null unless field 11 is present.
                    global::System.Nullable<global::System.DateTime> nullable = new global::System.Nullable<global::System.DateTime>(ReadDateTime(@as));
                    ((global::VelnoLin.Data.Dto.Base.DtoStandardBase)o).DeletionDate = nullable;
                    break;
                case 12:
                    int key = ReadInt322(@as);
                    ((global::VelnoLin.Data.Dto.Base.DtoBase)o).Key = key;
                    break;
                default:
                    SkipReaderField(@as);
                    break;
            }
        }
        // An empty message yields an instance with every member at its default value.
        if (o == null)
        {
            o = ProtoBuf.BclHelpers.GetUninitializedObject(GetTypeFromHandle(typeof(global::VelnoLin.Data.Dto.QualityCheckSlimDto).TypeHandle));
            NoteReaderObject(o, @as);
        }
        return (global::VelnoLin.Data.Dto.QualityCheckSlimDto)o;
    }

    /// <summary>
    /// Writes fields in ascending order, 1 to 12. Field numbers and wire types must match the cases
    /// in ReadQualityCheckSlimDto, or values will be skipped or misread when read back.
    /// </summary>
    private static void WriteQualityCheckSlimDto(object o, object @as)
    {
        // Only the exact type is accepted. Any derived instance is reported rather than written as
        // a QualityCheckSlimDto.
        if (o.GetType() != GetTypeFromHandle(typeof(global::VelnoLin.Data.Dto.QualityCheckSlimDto).TypeHandle))
        {
            ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.QualityCheckSlimDto), o.GetType());
        }

        global::System.DateTime creationDate = ((global::VelnoLin.Data.Dto.QualityCheckSlimDto)o).CreationDate;
        // DateTime is written as a length-delimited value, which is why it uses WireType.String
        // rather than Variant.
        WriteFieldHeader(1, ProtoBuf.WireType.String, @as);
        WriteDateTime(creationDate, @as);

        object description = GetQualityCheckSlimDescription(o);
        // A null description is omitted entirely, so reading it back leaves the member at its
        // default value.
        if (description != null)
        {
            WriteFieldHeader(2, ProtoBuf.WireType.String, @as);
            WriteString(description, @as);
        }

        global::System.Nullable<int> num = ((global::VelnoLin.Data.Dto.QualityCheckSlimDto)o).Interval;
        // Null nullable ints are not written at all, which keeps them null after a round trip. A
        // value of 0 is still written.
        if (num.HasValue)
        {
            int value5 = num.GetValueOrDefault();
            WriteFieldHeader(3, ProtoBuf.WireType.Variant, @as);
            WriteInt32(value5, @as);
        }

        string text = ((global::VelnoLin.Data.Dto.QualityCheckSlimDto)o).Comment;
        if (text != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.String, (ProtoBuf.ProtoWriter)@as);
            WriteString(text, @as);
        }

        num = ((global::VelnoLin.Data.Dto.QualityCheckSlimDto)o).HardwareSetId;
        if (num.HasValue)
        {
            int value4 = num.GetValueOrDefault();
            ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.Variant, (ProtoBuf.ProtoWriter)@as);
            ProtoBuf.ProtoWriter.WriteInt32(value4, (ProtoBuf.ProtoWriter)@as);
        }

        num = ((global::VelnoLin.Data.Dto.QualityCheckSlimDto)o).AcceptanceQualityCheckId;
        if (num.HasValue)
        {
            int value2 = num.GetValueOrDefault();
            WriteFieldHeader(6, ProtoBuf.WireType.Variant, @as);
            WriteInt32(value2, @as);
        }

        num = ((global::VelnoLin.Data.Dto.QualityCheckSlimDto)o).StandardId;
        if (num.HasValue)
        {
            int value3 = num.GetValueOrDefault();
            WriteFieldHeader(7, ProtoBuf.WireType.Variant, @as);
            WriteInt32(value3, @as);
        }

        // IsActive, Guid, IsDeleted and Key are always written, even when they hold default
        // values.
        bool flag = GetIsActive(o);
        WriteFieldHeader(8, ProtoBuf.WireType.Variant, @as);
        ProtoBuf.ProtoWriter.WriteBoolean(flag, (ProtoBuf.ProtoWriter)@as);

        global::System.Guid guid = ((global::VelnoLin.Data.Dto.Base.DtoStandardBase)o).Guid;
        ProtoBuf.ProtoWriter.WriteFieldHeader(9, ProtoBuf.WireType.String, (ProtoBuf.ProtoWriter)@as);
        WriteGuid(guid, @as);

        bool isDeleted = GetIsDeleted(o);
        WriteFieldHeader(10, ProtoBuf.WireType.Variant, @as);
        WriteBoolean(isDeleted, @as);

        global::System.Nullable<global::System.DateTime> deletionDate = ((global::VelnoLin.Data.Dto.Base.DtoStandardBase)o).DeletionDate;
        // DeletionDate is written only when it has a value, mirroring the null handling for field
        // 11 in the reader.
        if (deletionDate.HasValue)
        {
            global::System.DateTime value = deletionDate.GetValueOrDefault();
            WriteFieldHeader(11, ProtoBuf.WireType.String, @as);
            WriteDateTime(value, @as);
        }

        int num4 = ((global::VelnoLin.Data.Dto.Base.DtoBase)o).Key;
        ProtoBuf.ProtoWriter.WriteFieldHeader(12, ProtoBuf.WireType.Variant, (ProtoBuf.ProtoWriter)@as);
        WriteInt32(num4, @as);
    }
}
