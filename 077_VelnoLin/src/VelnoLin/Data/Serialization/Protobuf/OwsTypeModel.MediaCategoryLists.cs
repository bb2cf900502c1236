using VelnoLin.Data.Dto.Protobuf.Contracts;
using VelnoLin.Tools.Extensions.Media;
using ProtoBuf;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf;
public sealed partial class OwsTypeModel : TypeModel
{
    /// <summary>
    /// Writes one query element as up to three fields: 1 holds the key string, 2 holds the
    /// operator, and 3 holds each category as a separate varint. Field numbers and the enum shift
    /// must stay as they are for existing data to remain readable.
    /// </summary>
    private static void Write(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Extensions.Media.MediaCategory>> o, object @as)
    {
        // @as must be a ProtoWriter, and any other object throws InvalidCastException before
        // anything is written. A null o throws at the type check below.
        global::ProtoBuf.ProtoWriter writer = (global::ProtoBuf.ProtoWriter)@as;
        // Only the exact closed generic type is accepted. A derived instance throws here, because
        // its extra members would not be written.
        if (o.GetType() != typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Extensions.Media.MediaCategory>>)) ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Extensions.Media.MediaCategory>>), o.GetType());
        {
            string __key = o.Key;
            // A null key omits field 1 entirely. Reading then leaves Key at its default, so null
            // round-trips as null. An empty string is still written and read back.
            if (__key != null)
            {
                // The header must come before WriteString, which then writes the length and the
                // bytes of the string.
                ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
                global::ProtoBuf.ProtoWriter.WriteString(__key, writer);
            }
        }
        // Field 2 is written unconditionally, even for operator 0. A reader therefore always sees
        // an operator on every element this method produces.
        ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, writer);
        {
            // Each operator is written as its numeric value plus one, so operator 0 goes out as 1
            // and operator 9 as 10. The wire never carries 0 for this field. Any value outside
            // 0..9, including an undefined cast, throws instead of being written.
            switch ((int)o.Operator)
            {
                // The switch compares the underlying integer, so matching is by number, not by
                // member name. Renaming enum members does not change what goes on the wire.
                case 0:
                    {
                        global::ProtoBuf.ProtoWriter.WriteInt32(1, writer);
                        break;
                    }
                case 1:
                    {
                        global::ProtoBuf.ProtoWriter.WriteInt32(2, writer);
                        break;
                    }
                case 2:
                    {
                        global::ProtoBuf.ProtoWriter.WriteInt32(3, writer);
                        break;
                    }
                case 3:
                    {
                        global::ProtoBuf.ProtoWriter.WriteInt32(4, writer);
                        break;
                    }
                case 4:
                    {
                        global::ProtoBuf.ProtoWriter.WriteInt32(5, writer);
                        break;
                    }
                case 5:
                    {
                        global::ProtoBuf.ProtoWriter.WriteInt32(6, writer);
                        break;
                    }
                case 6:
                    {
                        global::ProtoBuf.ProtoWriter.WriteInt32(7, writer);
                        break;
                    }
                case 7:
                    {
                        global::ProtoBuf.ProtoWriter.WriteInt32(8, writer);
                        break;
                    }
                case 8:
                    {
                        global::ProtoBuf.ProtoWriter.WriteInt32(9, writer);
                        break;
                    }
                case 9:
                    {
                        global::ProtoBuf.ProtoWriter.WriteInt32(10, writer);
                        break;
                    }
                default:
                    {
                        // By this point the field 2 header, and field 1 if the key was set, are
                        // already in the writer. A bad operator fails after part of the element
                        // has been written.
                        global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, o.Operator);
                        break;
                    }
            }
        }
        {
            global::System.Collections.Generic.List<global::VelnoLin.Tools.Extensions.Media.MediaCategory> __value = o.Value;
            // A null list writes nothing for field 3. An empty list also writes nothing. Reading
            // then leaves Value unset, so on a fresh object both come back as null rather than as
            // an empty list.
            if (__value != null)
            {
                global::System.Collections.Generic.List<global::VelnoLin.Tools.Extensions.Media.MediaCategory> __values = __value;
                // Changing the list from elsewhere while it is being written makes MoveNext throw
                // InvalidOperationException.
                using (global::System.Collections.Generic.List<global::VelnoLin.Tools.Extensions.Media.MediaCategory>.Enumerator en = __values.GetEnumerator())
                {
                    while (en.MoveNext())
                    {
                        global::VelnoLin.Tools.Extensions.Media.MediaCategory next = en.Current;
                        // The header goes out before the value is checked. An out-of-range
                        // category therefore leaves a field 3 header with no value after it in the
                        // writer.
                        ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, writer);
                        // Categories use the same plus-one shift as the operator, so category 0 is
                        // written as 1 and category 16 as 17. Any value outside 0..16 throws
                        // partway through the list, after earlier items have already gone to the
                        // writer.
                        switch ((int)next)
                        {
                            // Category 16 is the highest value accepted. A category added to the
                            // enum needs a case here and in both read switches, or writing it
                            // throws.
                            case 0:
                                {
                                    global::ProtoBuf.ProtoWriter.WriteInt32(1, writer);
                                    break;
                                }
                            case 1:
                                {
                                    global::ProtoBuf.ProtoWriter.WriteInt32(2, writer);
                                    break;
                                }
                            case 2:
                                {
                                    global::ProtoBuf.ProtoWriter.WriteInt32(3, writer);
                                    break;
                                }
                            case 3:
                                {
                                    global::ProtoBuf.ProtoWriter.WriteInt32(4, writer);
                                    break;
                                }
                            case 4:
                                {
                                    global::ProtoBuf.ProtoWriter.WriteInt32(5, writer);
                                    break;
                                }
                            case 5:
                                {
                                    global::ProtoBuf.ProtoWriter.WriteInt32(6, writer);
                                    break;
                                }
                            case 6:
                                {
                                    global::ProtoBuf.ProtoWriter.WriteInt32(7, writer);
                                    break;
                                }
                            case 7:
                                {
                                    global::ProtoBuf.ProtoWriter.WriteInt32(8, writer);
                                    break;
                                }
                            case 8:
                                {
                                    global::ProtoBuf.ProtoWriter.WriteInt32(9, writer);
                                    break;
                                }
                            case 9:
                                {
                                    global::ProtoBuf.ProtoWriter.WriteInt32(10, writer);
                                    break;
                                }
                            case 10:
                                {
                                    global::ProtoBuf.ProtoWriter.WriteInt32(11, writer);
                                    break;
                                }
                            case 11:
                                {
                                    global::ProtoBuf.ProtoWriter.WriteInt32(12, writer);
                                    break;
                                }
                            case 12:
                                {
                                    global::ProtoBuf.ProtoWriter.WriteInt32(13, writer);
                                    break;
                                }
                            case 13:
                                {
                                    global::ProtoBuf.ProtoWriter.WriteInt32(14, writer);
                                    break;
                                }
                            case 14:
                                {
                                    global::ProtoBuf.ProtoWriter.WriteInt32(15, writer);
                                    break;
                                }
                            case 15:
                                {
                                    global::ProtoBuf.ProtoWriter.WriteInt32(16, writer);
                                    break;
                                }
                            case 16:
                                {
                                    global::ProtoBuf.ProtoWriter.WriteInt32(17, writer);
                                    break;
                                }
                            default:
                                {
                                    global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, next);
                                    break;
                                }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Rebuilds a QueryElementSurrogate from the reader. If o is given, fields are written into it
    /// and its existing Value list is appended to rather than replaced. If o is null, an instance
    /// is created on the first field, or at the end when the message is empty.
    /// </summary>
    private static global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Extensions.Media.MediaCategory>> Read(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Extensions.Media.MediaCategory>> o, object @as)
    {
        // @as must be a ProtoReader, and any other object throws InvalidCastException before any
        // field is read.
        global::ProtoBuf.ProtoReader reader = (global::ProtoBuf.ProtoReader)@as;
        // These hold the last mapped enum value. Each one is assigned on every valid path before
        // it is used, because invalid input throws first.
        global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator operatorValue = default;
        // categoryValue is shared by the unpacked loop, the packed loop and every item. Each Add
        // uses the value set by the switch just before it, since a bad wire value throws before
        // Add is reached.
        global::VelnoLin.Tools.Extensions.Media.MediaCategory categoryValue = default;
        int num;
        // ReadFieldHeader returns 0 at the end of the message, which ends the loop. A field may
        // appear more than once.
        while ((num = reader.ReadFieldHeader()) > 0)
        {
            switch (num)
            {
                case 1:
                    {
                        if (o == null)
                        {
                            // GetUninitializedObject skips the constructor, so any field
                            // initializers or constructor defaults in the surrogate do not run.
                            // Fields not present in the message stay at zero or null.
                            global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Extensions.Media.MediaCategory>> __new_obj = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Extensions.Media.MediaCategory>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Extensions.Media.MediaCategory>>));
                            // Registers the new instance with the reader before its fields are
                            // filled, so reference tracking can resolve it while it is still being
                            // read.
                            global::ProtoBuf.ProtoReader.NoteObject(__new_obj, reader);
                            o = __new_obj;
                        }
                        // Only a non-null string is assigned, so an existing Key on a supplied o
                        // is kept if the reader returns null.
                        string __field_value_typed = reader.ReadString();
                        if (__field_value_typed != null)
                        {
                            o.Key = __field_value_typed;
                        }
                        break;
                    }
                // When no field 2 arrives, this case never runs. A supplied o then keeps its
                // Operator, and a new instance keeps the enum's zero value, even though Write
                // never sends 0.
                case 2:
                    {
                        if (o == null)
                        {
                            // Every case creates o the same way, so whichever field arrives first
                            // creates the instance. The fields may come in any order.
                            global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Extensions.Media.MediaCategory>> __new_obj = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Extensions.Media.MediaCategory>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Extensions.Media.MediaCategory>>));
                            global::ProtoBuf.ProtoReader.NoteObject(__new_obj, reader);
                            o = __new_obj;
                        }
                        // ReadInt32 reads the varint as a signed 32-bit value. A negative number
                        // on the wire therefore also reaches the default case and throws.
                        int __enumValue_1 = reader.ReadInt32();
                        // Reverses the +1 shift applied by Write. For example, a wire value of 1
                        // becomes operator 0 and 10 becomes operator 9. A wire value of 0 or
                        // anything above 10 throws. Keep this table and the one in Write in step.
                        switch (__enumValue_1)
                        {
                            // An operator added past 9 needs a case here and in Write. Otherwise
                            // its wire value throws on read.
                            case 1:
                                {
                                    // A literal 0 converts to any enum type without a cast, which
                                    // is why only this case omits one.
                                    operatorValue = 0;
                                    break;
                                }
                            case 2:
                                {
                                    operatorValue = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)1;
                                    break;
                                }
                            case 3:
                                {
                                    operatorValue = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)2;
                                    break;
                                }
                            case 4:
                                {
                                    operatorValue = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)3;
                                    break;
                                }
                            case 5:
                                {
                                    operatorValue = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)4;
                                    break;
                                }
                            case 6:
                                {
                                    operatorValue = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)5;
                                    break;
                                }
                            case 7:
                                {
                                    operatorValue = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)6;
                                    break;
                                }
                            case 8:
                                {
                                    operatorValue = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)7;
                                    break;
                                }
                            case 9:
                                {
                                    operatorValue = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)8;
                                    break;
                                }
                            case 10:
                                {
                                    operatorValue = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)9;
                                    break;
                                }
                            default:
                                {
                                    // The throw comes before the assignment below, so o.Operator
                                    // keeps its previous value. The instance may still have been
                                    // created and noted with the reader above.
                                    reader.ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), __enumValue_1);
                                    break;
                                }
                        }
                        // If field 2 appears more than once, each occurrence overwrites the
                        // previous one, so the last value wins.
                        o.Operator = operatorValue;
                        break;
                    }
                case 3:
                    {
                        if (o == null)
                        {
                            global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Extensions.Media.MediaCategory>> __new_obj = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Extensions.Media.MediaCategory>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Extensions.Media.MediaCategory>>));
                            global::ProtoBuf.ProtoReader.NoteObject(__new_obj, reader);
                            o = __new_obj;
                        }
                        // __type_variant keeps the reference o held before this field was read. It
                        // is compared with the working list afterwards to tell an in-place append
                        // from a newly created list.
                        global::System.Collections.Generic.List<global::VelnoLin.Tools.Extensions.Media.MediaCategory> __field_value_typed = o.Value, __type_variant = __field_value_typed;
                        // A missing list is replaced by a new one, so items can be added before
                        // deciding whether to assign it back.
                        if (__field_value_typed == null) __field_value_typed = new global::System.Collections.Generic.List<global::VelnoLin.Tools.Extensions.Media.MediaCategory>();
                        // Accepts both layouts for field 3. Write always emits one header per
                        // item, which is the unpacked form. A length-prefixed, packed block is
                        // also read, so both encodings decode to the same list.
                        if (reader.WireType != global::ProtoBuf.WireType.String) // values not length-prefixed
                        {
                            // The field number is captured so TryReadFieldHeader only continues
                            // the run while the next header is field 3 again. Any other field
                            // stops the loop and is left for the outer while to read.
                            int __field_number = reader.FieldNumber;
                            // Consumes consecutive occurrences of field 3 in one pass. A later,
                            // non-adjacent occurrence re-enters case 3 and keeps appending to the
                            // same list.
                            do
                            {
                                global::System.Collections.Generic.List<global::VelnoLin.Tools.Extensions.Media.MediaCategory> __field_actual_list = __field_value_typed;
                                int __enumValue_1 = reader.ReadInt32();
                                // Reverses the +1 shift for categories. A wire value of 17 becomes
                                // category 16, and 0 or anything above 17 throws. This switch and
                                // the packed one below must match Write's category table exactly.
                                switch (__enumValue_1)
                                {
                                    case 1:
                                        {
                                            categoryValue = 0;
                                            break;
                                        }
                                    case 2:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)1;
                                            break;
                                        }
                                    case 3:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)2;
                                            break;
                                        }
                                    case 4:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)3;
                                            break;
                                        }
                                    case 5:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)4;
                                            break;
                                        }
                                    case 6:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)5;
                                            break;
                                        }
                                    case 7:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)6;
                                            break;
                                        }
                                    case 8:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)7;
                                            break;
                                        }
                                    case 9:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)8;
                                            break;
                                        }
                                    case 10:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)9;
                                            break;
                                        }
                                    case 11:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)10;
                                            break;
                                        }
                                    case 12:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)11;
                                            break;
                                        }
                                    case 13:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)12;
                                            break;
                                        }
                                    case 14:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)13;
                                            break;
                                        }
                                    case 15:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)14;
                                            break;
                                        }
                                    case 16:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)15;
                                            break;
                                        }
                                    case 17:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)16;
                                            break;
                                        }
                                    default:
                                        {
                                            // A bad category throws after earlier items of the
                                            // same run are already in the list. If that list was
                                            // the one on o, those items stay on o. If it was a new
                                            // list, it is never stored, because the throw comes
                                            // before the assignment below.
                                            reader.ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Media.MediaCategory), __enumValue_1);
                                            break;
                                        }
                                }
                                // Items are appended in wire order and duplicates are kept, so the
                                // list mirrors the stream rather than forming a set.
                                __field_actual_list.Add(categoryValue);
                            }
                            while (reader.TryReadFieldHeader(__field_number));
                        }
                        else
                        {
                            // The packed block is bounded by its length prefix. EndSubItem must
                            // pair with this token, or the reader's position is left inside the
                            // block.
                            global::ProtoBuf.SubItemToken __sub_token_for_values = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            // HasSubValue returns false once the length prefix is used up. The
                            // block may hold any number of categories, including none.
                            while (global::ProtoBuf.ProtoReader.HasSubValue(global::ProtoBuf.WireType.Variant, reader))
                            {
                                global::System.Collections.Generic.List<global::VelnoLin.Tools.Extensions.Media.MediaCategory> __field_actual_list = __field_value_typed;
                                int __enumValue_1 = reader.ReadInt32();
                                switch (__enumValue_1)
                                {
                                    case 1:
                                        {
                                            categoryValue = 0;
                                            break;
                                        }
                                    case 2:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)1;
                                            break;
                                        }
                                    case 3:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)2;
                                            break;
                                        }
                                    case 4:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)3;
                                            break;
                                        }
                                    case 5:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)4;
                                            break;
                                        }
                                    case 6:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)5;
                                            break;
                                        }
                                    case 7:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)6;
                                            break;
                                        }
                                    case 8:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)7;
                                            break;
                                        }
                                    case 9:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)8;
                                            break;
                                        }
                                    case 10:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)9;
                                            break;
                                        }
                                    case 11:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)10;
                                            break;
                                        }
                                    case 12:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)11;
                                            break;
                                        }
                                    case 13:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)12;
                                            break;
                                        }
                                    case 14:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)13;
                                            break;
                                        }
                                    case 15:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)14;
                                            break;
                                        }
                                    case 16:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)15;
                                            break;
                                        }
                                    case 17:
                                        {
                                            categoryValue = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)16;
                                            break;
                                        }
                                    default:
                                        {
                                            reader.ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Media.MediaCategory), __enumValue_1);
                                            break;
                                        }
                                }
                                __field_actual_list.Add(categoryValue);
                            }
                            global::ProtoBuf.ProtoReader.EndSubItem(__sub_token_for_values, reader);
                        }
                        // If the list was the one already on o, items were added in place and
                        // nothing needs assigning. Only a newly created list is stored back into
                        // o.Value.
                        __type_variant = (object)__type_variant == (object)__field_value_typed ? null : __field_value_typed;
                        // A zero-length packed block is the one case where a fresh read ends with
                        // Value as an empty list rather than null. The new list gets no items, but
                        // it still differs from the null original, so it is stored.
                        if (__type_variant != null)
                        {
                            o.Value = __type_variant;
                        }
                        break;
                    }
                default:
                    {
                        if (o == null)
                        {
                            // Even an unknown field creates the instance. A message holding only
                            // unknown fields therefore returns the same defaults as an empty one.
                            global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Extensions.Media.MediaCategory>> __new_obj = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Extensions.Media.MediaCategory>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Extensions.Media.MediaCategory>>));
                            global::ProtoBuf.ProtoReader.NoteObject(__new_obj, reader);
                            o = __new_obj;
                        }
                        // Unknown field numbers are skipped instead of rejected, so messages
                        // carrying extra fields still decode.
                        reader.SkipField();
                        break;
                    }
            }
        }
        // An empty message, with no fields at all, still yields an instance with Key, Operator and
        // Value left at their defaults.
        if (o == null)
        {
            global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Extensions.Media.MediaCategory>> __new_obj = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Extensions.Media.MediaCategory>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Extensions.Media.MediaCategory>>));
            global::ProtoBuf.ProtoReader.NoteObject(__new_obj, reader);
            o = __new_obj;
        }
        // The result is either the supplied o, updated in place, or the instance created above. It
        // is never null.
        return o;
    }
}
