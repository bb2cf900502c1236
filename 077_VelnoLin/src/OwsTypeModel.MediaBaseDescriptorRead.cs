namespace VelnoLin.Data.Serialization.Protobuf;

#pragma warning disable CS0612, CS0618, CS1591, CS1573, CS8019, CS1570, CS1584, CS1658, IDE0079, IDE0060, IDE1006, RCS1036, RCS1057, RCS1085, RCS1192
public sealed partial class OwsTypeModel : ProtoBuf.Meta.TypeModel
{
    /// <summary>
    /// Reads one MediaBaseDescriptorDto. A non-null o is filled in place. When o is null, the
    /// instance is made on the first field, or after the loop for an empty message, so the result
    /// is never null.
    /// </summary>
    private static VelnoLin.Data.Dto.MediaBaseDescriptorDto DeserializeMediaBaseDescriptor(object o, object source)
    {
        ProtoBuf.ProtoReader reader = (ProtoBuf.ProtoReader)source;
        VelnoLin.Tools.Extensions.Media.MediaCategory category;
        VelnoLin.Tools.Extensions.Media.MediaClassification classification;
        int value;
        string text;
        bool flag;
        System.Collections.Generic.IList<VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto> localizations, originalLocalizations;
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            if (o == null)
            {
                // The object is built without running a constructor, so unset members keep their
                // zero or null defaults. It is registered with the reader before any field is
                // stored.
                VelnoLin.Data.Dto.MediaBaseDescriptorDto created = (VelnoLin.Data.Dto.MediaBaseDescriptorDto)CreateUninitializedObject(typeof(VelnoLin.Data.Dto.MediaBaseDescriptorDto));
                NoteReaderObject(created, source);
                o = created;
            }

            switch (fieldNumber)
            {
                case 1:
                    // A wire value is the enum value plus one: wire 1 becomes enum value 0 and
                    // wire 17 becomes 16. Anything outside 1 to 17 goes to
                    // ThrowReaderEnumException.
                    value = reader.ReadInt32();
                    category = default(VelnoLin.Tools.Extensions.Media.MediaCategory);
                    if (value >= 1 && value <= 17)
                    {
                        category = (VelnoLin.Tools.Extensions.Media.MediaCategory)(value - 1);
                    }
                    else
                    {
                        ThrowReaderEnumException(source, typeof(VelnoLin.Tools.Extensions.Media.MediaCategory), value);
                    }
                    SetDescriptorCategory(o, category);
                    break;
                case 2:
                    text = (string)ReadString2(source);
                    // A null string leaves the current value in place. Fields 4, 7 and 8 follow
                    // the same rule.
                    if (text != null)
                    {
                        SetDescriptorClassicTakeType(o, text);
                    }
                    break;
                case 3:
                    // Classification uses the same offset over 1 to 35, so wire 35 becomes enum
                    // value 34.
                    value = ReadInt322(source);
                    classification = default(VelnoLin.Tools.Extensions.Media.MediaClassification);
                    if (value >= 1 && value <= 35)
                    {
                        classification = (VelnoLin.Tools.Extensions.Media.MediaClassification)(value - 1);
                    }
                    else
                    {
                        ThrowReaderEnumException(source, typeof(VelnoLin.Tools.Extensions.Media.MediaClassification), value);
                    }
                    SetDescriptorClassification(o, classification);
                    break;
                case 4:
                    text = (string)ReadString2(source);
                    if (text != null)
                    {
                        SetDescriptorIconPath(o, text);
                    }
                    break;
                case 5:
                    flag = reader.ReadBoolean();
                    SetDescriptorIsDisplayable(o, flag);
                    break;
                case 6:
                    flag = ReadBoolean2(source);
                    SetDescriptorIsXRay(o, flag);
                    break;
                case 7:
                    text = (string)ReadString2(source);
                    if (text != null)
                    {
                        SetDescriptorLogicalName(o, text);
                    }
                    break;
                case 8:
                    text = (string)ReadString2(source);
                    if (text != null)
                    {
                        SetDescriptorDefaultAnatomicRegions(o, text);
                    }
                    break;
                case 9:
                    flag = ReadBoolean2(source);
                    SetDescriptorIsDeleted(o, flag);
                    break;
                // DeletionDate receives a value only when field 10 is present. Without that field,
                // the member keeps what it had.
                case 10:
                    ((VelnoLin.Data.Dto.MediaBaseDescriptorDto)o).DeletionDate = new System.Nullable<System.DateTime>(ReadDateTime(source));
                    break;
                case 11:
                    // Items are appended to an existing list, so reading into a filled object
                    // keeps its earlier localizations. A new list is assigned only when there was
                    // none.
                    localizations = ((VelnoLin.Data.Dto.MediaBaseDescriptorDto)o).Localizations;
                    originalLocalizations = localizations;
                    if (localizations == null)
                    {
                        localizations = new System.Collections.Generic.List<VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto>();
                    }
                    // The first header is already consumed. TryReadFieldHeader takes the next
                    // header only when it repeats this field number, so a run of items is read in
                    // one pass. Any other field goes back to the outer switch, and a later field
                    // 11 appends again.
                    int repeatedField = reader.FieldNumber;
                    do
                    {
                        ProtoBuf.SubItemToken token = StartReaderSubItem(source);
                        // Each item is a length-prefixed sub-message, bounded by the start and end
                        // tokens.
                        VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto item = (VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto)ForwardReadDtoBase(null, source);
                        EndReaderSubItem(token, source);
                        localizations.Add(item);
                    }
                    while (reader.TryReadFieldHeader(repeatedField));
                    if (!ReferenceEquals(localizations, originalLocalizations))
                    {
                        ((VelnoLin.Data.Dto.MediaBaseDescriptorDto)o).Localizations = localizations;
                    }
                    break;
                // Field 12 sets the Key declared on DtoBase.
                case 12:
                    ((VelnoLin.Data.Dto.Base.DtoBase)o).Key = ReadInt322(source);
                    break;
                default:
                    // Unknown field numbers are skipped, so a sender with extra fields does not
                    // break this reader.
                    reader.SkipField();
                    break;
            }
        }

        if (o == null)
        {
            VelnoLin.Data.Dto.MediaBaseDescriptorDto created = (VelnoLin.Data.Dto.MediaBaseDescriptorDto)CreateUninitializedObject(typeof(VelnoLin.Data.Dto.MediaBaseDescriptorDto));
            ProtoBuf.ProtoReader.NoteObject(created, reader);
            o = created;
        }
        return (VelnoLin.Data.Dto.MediaBaseDescriptorDto)o;
    }
}
#pragma warning restore CS0612, CS0618, CS1591, CS1573, CS8019, CS1570, CS1584, CS1658, IDE0079, IDE0060, IDE1006, RCS1036, RCS1057, RCS1085, RCS1192
