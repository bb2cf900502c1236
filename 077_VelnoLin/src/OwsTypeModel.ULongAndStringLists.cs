using System;
using System.Collections.Generic;
using ProtoBuf.Meta;
using VelnoLin.Data.Dto.Protobuf.Contracts;
using ProtoBuf;

namespace VelnoLin.Data.Serialization.Protobuf;


public sealed partial class OwsTypeModel : TypeModel
{
    /// <summary>
    /// Reads one element holding whole-number values. Field 1 is the key, field 2 the operator,
    /// field 3 the values; fields may arrive in any order and repeat, with the last key and
    /// operator winning.
    /// </summary>
    private static VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<ulong>> Read(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<ulong>> o, object reader)
    {
        // op starts at the enum default, but it is only assigned to o.Operator after a valid wire
        // value was read, so a message with no field 2 leaves Operator as the uninitialized object
        // holds it.
        VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator op = default(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);
        int fieldNumber;
        // ReadFieldHeader returns 0 at the end of the current message, which ends the loop. Fields
        // are handled in the order they arrive.
        while ((fieldNumber = ((ProtoReader)reader).ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                default:
                    {
                        // Every branch creates the instance lazily before touching it, so a
                        // message containing only unknown fields still yields an object, and
                        // NoteObject registers it with the reader for reference tracking before
                        // any member is set.
                        if ((object)o == null)
                        {
                            // GetUninitializedObject runs no constructor and no field initializer.
                            // Key and Value therefore start null, and Operator starts at the
                            // enum's default value until a field sets them.
                            VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<ulong>> created = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<ulong>>)(object)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<ulong>>));
                            ProtoReader.NoteObject(created, (ProtoReader)reader);
                            o = created;
                        }
                        ((ProtoReader)reader).SkipField();
                        // SkipField consumes the unknown field's payload according to its wire
                        // type. Fields this reader does not know are dropped instead of failing
                        // the read.
                        break;
                    }
                case 1:
                    {
                        {
                            if ((object)o == null)
                            {
                                VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<ulong>> created = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<ulong>>)(object)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<ulong>>));
                                ProtoReader.NoteObject(created, (ProtoReader)reader);
                                o = created;
                            }
                            string s = ((ProtoReader)reader).ReadString();
                            // A null string leaves an existing Key untouched rather than clearing
                            // it.
                            if (s != null)
                                o.Key = s;

                            break;
                        }
                    }
                case 2:
                    {
                        if ((object)o == null)
                        {
                            VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<ulong>> created = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<ulong>>)(object)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<ulong>>));
                            ProtoReader.NoteObject(created, (ProtoReader)reader);
                            o = created;
                        }
                        // The wire numbers 1 to 10 map one to one onto the operators written by
                        // the matching Write method; any other value, including 0, throws instead
                        // of silently becoming the default operator. Changing a number here
                        // without changing Write breaks every stored or transmitted filter.
                        switch ((fieldNumber = ((ProtoReader)reader).ReadInt32()))
                        {
                            case 1:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal;
                                    break;
                                }
                            case 2:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual;
                                    break;
                                }
                            case 3:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan;
                                    break;
                                }
                            case 4:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual;
                                    break;
                                }
                            case 5:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan;
                                    break;
                                }
                            case 6:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual;
                                    break;
                                }
                            case 7:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Like;
                                    break;
                                }
                            case 8:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In;
                                    break;
                                }
                            case 9:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn;
                                    break;
                                }
                            case 10:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Between;
                                    break;
                                }
                            default:
                                {
                                    ((ProtoReader)reader).ThrowEnumException(typeof(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), fieldNumber);
                                    // The compiler cannot see that ThrowEnumException throws, so
                                    // the break is still needed to end the case.
                                    break;
                                }
                        }
                        // This line is reached only after a matched value, because the default
                        // case throws. A later field 2 in the same message overwrites the operator
                        // set here.
                        o.Operator = op;
                        break;
                    }
                case 3:
                    {
                        {
                            if ((object)o == null)
                            {
                                VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<ulong>> created = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<ulong>>)(object)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<ulong>>));
                                ProtoReader.NoteObject(created, (ProtoReader)reader);
                                o = created;
                            }
                            // list keeps the original reference so the assignment below can tell
                            // whether values was created here.
                            global::System.Collections.Generic.List<ulong> values = o.Value;
                            global::System.Collections.Generic.List<ulong> list = values;
                            // Even an empty packed block reaches the assignment below with this
                            // new list. A null Value therefore becomes an empty list rather than
                            // staying null.
                            if (values == null)
                                values = new global::System.Collections.Generic.List<ulong>();

                            // Field 3 is accepted in both protobuf encodings: a length-delimited
                            // packed block of varints, or one varint per field header. Write emits
                            // the unpacked form, but readers must take both so data from either
                            // writer style round-trips.
                            if (((ProtoReader)reader).WireType == global::ProtoBuf.WireType.String)
                            {
                                global::ProtoBuf.SubItemToken token = ProtoReader.StartSubItem((ProtoReader)reader);
                                // HasSubValue stays true only while bytes remain in the packed
                                // block, so exactly its declared length is consumed. An empty
                                // block adds no values. Example: values 5 and 300 packed arrive as
                                // 26 3 5 172 2, where 26 is (3 << 3) | 2 and 3 is the block
                                // length.
                                while (ProtoReader.HasSubValue(global::ProtoBuf.WireType.Variant, (ProtoReader)reader))
                                    values.Add(((ProtoReader)reader).ReadUInt64());

                                // EndSubItem must pair with StartSubItem. It closes the packed
                                // block so the outer loop reads the next header from the enclosing
                                // message.
                                ProtoReader.EndSubItem(token, (ProtoReader)reader);
                            }
                            else
                            {
                                // Reusing fieldNumber here keeps the current field number so
                                // TryReadFieldHeader only consumes the next header when it is
                                // again field 3; any other header is left for the outer loop.
                                fieldNumber = ((ProtoReader)reader).FieldNumber;
                                // The field 3 header is already consumed, so the do loop reads at
                                // least one value before looking for another. Unpacked, values 5
                                // and 300 arrive as 24 5 24 172 2, where 24 is (3 << 3) | 0. A
                                // ulong takes 1 to 10 varint bytes, and ulong.MaxValue takes all
                                // 10.
                                do
                                    values.Add(((ProtoReader)reader).ReadUInt64());
                                while (((ProtoReader)reader).TryReadFieldHeader(fieldNumber));
                            }

                            // A new list is assigned back only when one was created here; when
                            // o.Value already held a list, the values were appended to it in
                            // place, so a repeated field 3 or a pre-populated surrogate
                            // accumulates rather than replaces.
                            list = (object)list == values ? null : values;
                            if (list != null)
                                o.Value = list;

                            break;
                        }
                    }
            }
        }

        // An empty message (no fields at all) still returns a fresh instance rather than null.
        if ((object)o == null)
        {
            // This instance is registered with NoteObject like the ones created in the loop, so
            // reference tracking sees the same instance that is returned.
            VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<ulong>> created = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<ulong>>)(object)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<ulong>>));
            ProtoReader.NoteObject(created, (ProtoReader)reader);
            o = created;
        }

        return o;
    }

    /// <summary>
    /// Writes one element with optional whole-number values. Only the exact surrogate type is
    /// accepted; a subclass throws, since its extra members would be lost.
    /// </summary>
    private static void Write(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<ulong>>> o, object writer)
    {
        // o must not be null, because GetType is called on it before anything is written. The Type
        // comparison is by reference, so only the exact closed generic type passes.
        if ((object)((object)o).GetType() != (object)typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<ulong>>>))
            ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<ulong>>>), ((object)o).GetType());

        var key = o.Key;
        // A null key writes nothing, so the reader sees no field 1 and keeps whatever Key the
        // instance had.
        if (key != null)
        {
            // The header byte is (1 << 3) | 2 = 10, followed by the string's length and its UTF-8
            // bytes.
            ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, (ProtoWriter)writer);
            ProtoWriter.WriteString(key, (ProtoWriter)writer);
        }

        // Field 2 is one header byte, (2 << 3) | 0 = 16, plus the operator number as a varint.
        // Between therefore writes 16 10.
        var op = o.Operator;
        // The operator header is always written, so the reader always sees field 2 for objects
        // written here.
        ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, (ProtoWriter)writer);
        switch (op)
        {
            // Operators outside the ten known values throw rather than write a number the reader
            // would reject.
            default:
                {
                    ProtoWriter.ThrowEnumException((ProtoWriter)writer, (object)op);
                    break;
                }
            // These numbers must match the case labels of every Read method in this file, since
            // all three element types share them.
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal:
                ProtoWriter.WriteInt32(1, (ProtoWriter)writer);
                break;
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual:
                ProtoWriter.WriteInt32(2, (ProtoWriter)writer);
                break;
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan:
                ProtoWriter.WriteInt32(3, (ProtoWriter)writer);
                break;
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual:
                ProtoWriter.WriteInt32(4, (ProtoWriter)writer);
                break;
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan:
                ProtoWriter.WriteInt32(5, (ProtoWriter)writer);
                break;
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual:
                ProtoWriter.WriteInt32(6, (ProtoWriter)writer);
                break;
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Like:
                ProtoWriter.WriteInt32(7, (ProtoWriter)writer);
                break;
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In:
                ProtoWriter.WriteInt32(8, (ProtoWriter)writer);
                break;
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn:
                ProtoWriter.WriteInt32(9, (ProtoWriter)writer);
                break;
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Between:
                ProtoWriter.WriteInt32(10, (ProtoWriter)writer);
                break;
        }

        // A null list writes nothing, and so does an empty one; both read back without field 3,
        // leaving Value unchanged from the created instance.
        var values = o.Value;
        if (values != null)
            foreach (var value in values)
            {
                // Each value is written as its own varint field 3 header, the unpacked form.
                // Example: values 5 and 300 produce two field 3 entries of one and two bytes.
                ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, (ProtoWriter)writer);
                // The cast to ulong throws InvalidOperationException for a null entry, so a list
                // containing null cannot be written.
                ProtoWriter.WriteUInt64((ulong)value, (ProtoWriter)writer);
            }
    }

    /// <summary>
    /// Reads one element holding optional whole-number values. The wire carries no null marker, so
    /// every value read comes back as a non-null ulong?.
    /// </summary>
    private static VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<ulong>>> Read(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<ulong>>> o, object reader)
    {
        // As in the ulong reader, op reaches Operator only through a matched field 2. A message
        // without field 2 leaves Operator at its uninitialized default.
        VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator op = default(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);
        int fieldNumber;
        while ((fieldNumber = ((ProtoReader)reader).ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                default:
                    {
                        if ((object)o == null)
                        {
                            VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<ulong>>> created = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<ulong>>>)(object)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<ulong>>>));
                            ProtoReader.NoteObject(created, (ProtoReader)reader);
                            o = created;
                        }

                        ((ProtoReader)reader).SkipField();
                        break;
                    }
                case 1:
                    {
                        {
                            if ((object)o == null)
                            {
                                VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<ulong>>> created = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<ulong>>>)(object)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<ulong>>>));
                                ProtoReader.NoteObject(created, (ProtoReader)reader);
                                o = created;
                            }

                            string s = ((ProtoReader)reader).ReadString();
                            // A null string does not clear Key, the same rule as in the ulong
                            // reader.
                            if (s != null)
                                o.Key = s;

                            break;
                        }
                    }
                case 2:
                    {
                        if ((object)o == null)
                        {
                            VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<ulong>>> created = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<ulong>>>)(object)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<ulong>>>));
                            ProtoReader.NoteObject(created, (ProtoReader)reader);
                            o = created;
                        }

                        // fieldNumber is reused here to hold the operator's wire value. The loop
                        // header overwrites it before it is read as a field number again, so
                        // nothing after this switch may rely on it.
                        switch ((fieldNumber = ((ProtoReader)reader).ReadInt32()))
                        {
                            case 1:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal;
                                    break;
                                }
                            case 2:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual;
                                    break;
                                }
                            case 3:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan;
                                    break;
                                }
                            case 4:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual;
                                    break;
                                }
                            case 5:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan;
                                    break;
                                }
                            case 6:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual;
                                    break;
                                }
                            case 7:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Like;
                                    break;
                                }
                            case 8:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In;
                                    break;
                                }
                            case 9:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn;
                                    break;
                                }
                            case 10:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Between;
                                    break;
                                }
                            default:
                                {
                                    ((ProtoReader)reader).ThrowEnumException(typeof(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), fieldNumber);
                                    break;
                                }
                        }
                        o.Operator = op;
                        break;
                    }
                case 3:
                    {
                        {
                            if ((object)o == null)
                            {
                                VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<ulong>>> created = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<ulong>>>)(object)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<ulong>>>));
                                ProtoReader.NoteObject(created, (ProtoReader)reader);
                                o = created;
                            }

                            global::System.Collections.Generic.List<global::System.Nullable<ulong>> values = o.Value;
                            global::System.Collections.Generic.List<global::System.Nullable<ulong>> list = values;
                            // A null Value is replaced by a new list even when the packed block
                            // turns out to be empty, so the result is an empty list.
                            if (values == null)
                                values = new global::System.Collections.Generic.List<global::System.Nullable<ulong>>();

                            // ulong? values use the same varint encoding as ulong, so both the
                            // packed form and the repeated form are read here too.
                            if (((ProtoReader)reader).WireType == global::ProtoBuf.WireType.String)
                            {
                                global::ProtoBuf.SubItemToken token = ProtoReader.StartSubItem((ProtoReader)reader);
                                while (ProtoReader.HasSubValue(global::ProtoBuf.WireType.Variant, (ProtoReader)reader))
                                    values.Add(new ulong?(((ProtoReader)reader).ReadUInt64()));

                                ProtoReader.EndSubItem(token, (ProtoReader)reader);
                            }
                            else
                            {
                                // As in the ulong reader, only further field 3 headers are
                                // consumed here. Any other header is left for the outer loop.
                                fieldNumber = ((ProtoReader)reader).FieldNumber;
                                do
                                    values.Add(new ulong?(((ProtoReader)reader).ReadUInt64()));
                                while (((ProtoReader)reader).TryReadFieldHeader(fieldNumber));
                            }

                            // As above, a list already present on the instance is appended to
                            // rather than replaced.
                            list = (object)list == values ? null : values;
                            if (list != null)
                                o.Value = list;

                            break;
                        }
                    }
            }
        }

        if ((object)o == null)
        {
            VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<ulong>>> created = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<ulong>>>)(object)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<ulong>>>));
            ProtoReader.NoteObject(created, (ProtoReader)reader);
            o = created;
        }

        return o;
    }

    /// <summary>
    /// Writes one element with text values, using the same field numbers and operator mapping as
    /// the numeric variants so all three share one layout.
    /// </summary>
    private static void Write(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<string>> o, object writer)
    {
        // o must not be null, because GetType is called on it first. A subclass throws here, as in
        // the numeric writer.
        if ((object)((object)o).GetType() != (object)typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<string>>))
            ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<string>>), ((object)o).GetType());

        var key = o.Key;
        if (key != null)
        {
            // This is the same field 1 header as the numeric writers, so a key reads back
            // identically whichever element type carried it.
            ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, (ProtoWriter)writer);
            ProtoWriter.WriteString(key, (ProtoWriter)writer);
        }

        var op = o.Operator;
        ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, (ProtoWriter)writer);
        switch (op)
        {
            default:
                {
                    ProtoWriter.ThrowEnumException((ProtoWriter)writer, (object)op);
                    break;
                }
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal:
                ProtoWriter.WriteInt32(1, (ProtoWriter)writer);
                break;
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual:
                ProtoWriter.WriteInt32(2, (ProtoWriter)writer);
                break;
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan:
                ProtoWriter.WriteInt32(3, (ProtoWriter)writer);
                break;
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual:
                ProtoWriter.WriteInt32(4, (ProtoWriter)writer);
                break;
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan:
                ProtoWriter.WriteInt32(5, (ProtoWriter)writer);
                break;
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual:
                ProtoWriter.WriteInt32(6, (ProtoWriter)writer);
                break;
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Like:
                ProtoWriter.WriteInt32(7, (ProtoWriter)writer);
                break;
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In:
                ProtoWriter.WriteInt32(8, (ProtoWriter)writer);
                break;
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn:
                ProtoWriter.WriteInt32(9, (ProtoWriter)writer);
                break;
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Between:
                ProtoWriter.WriteInt32(10, (ProtoWriter)writer);
                break;
        }

        var values = o.Value;
        // A null list and an empty list both write no field 3. Read into a new instance, both
        // therefore come back with Value null, not an empty list.
        if (values != null)
            foreach (var value in values)
            {
                // Text values are always length-delimited, one field 3 entry per string; there is
                // no packed form for strings.
                ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, (ProtoWriter)writer);
                // Each string is written as header byte (3 << 3) | 2 = 26, then its length and
                // UTF-8 bytes. For example, "ab" becomes 26 2 followed by the two letter bytes.
                ProtoWriter.WriteString(value, (ProtoWriter)writer);
            }
    }

    /// <summary>
    /// Reads one element holding text values, with the same field and operator rules as the numeric
    /// readers.
    /// </summary>
    private static VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<string>> Read(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<string>> o, object reader)
    {
        VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator op = default(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);
        int fieldNumber;
        while ((fieldNumber = ((ProtoReader)reader).ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                default:
                    {
                        if ((object)o == null)
                        {
                            VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<string>> created = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<string>>)(object)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<string>>));
                            ProtoReader.NoteObject(created, (ProtoReader)reader);
                            o = created;
                        }

                        ((ProtoReader)reader).SkipField();
                        break;
                    }
                case 1:
                    {
                        {
                            if ((object)o == null)
                            {
                                VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<string>> created = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<string>>)(object)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<string>>));
                                ProtoReader.NoteObject(created, (ProtoReader)reader);
                                o = created;
                            }

                            string s = ((ProtoReader)reader).ReadString();
                            if (s != null)
                                o.Key = s;

                            break;
                        }
                    }
                case 2:
                    {
                        if ((object)o == null)
                        {
                            VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<string>> created = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<string>>)(object)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<string>>));
                            ProtoReader.NoteObject(created, (ProtoReader)reader);
                            o = created;
                        }

                        // As in the other readers, fieldNumber briefly holds the operator's wire
                        // value. The loop header overwrites it before it is next used as a field
                        // number.
                        switch ((fieldNumber = ((ProtoReader)reader).ReadInt32()))
                        {
                            case 1:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal;
                                    break;
                                }
                            case 2:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual;
                                    break;
                                }
                            case 3:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan;
                                    break;
                                }
                            case 4:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual;
                                    break;
                                }
                            case 5:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan;
                                    break;
                                }
                            case 6:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual;
                                    break;
                                }
                            case 7:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Like;
                                    break;
                                }
                            case 8:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In;
                                    break;
                                }
                            case 9:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn;
                                    break;
                                }
                            case 10:
                                {
                                    op = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Between;
                                    break;
                                }
                            default:
                                {
                                    ((ProtoReader)reader).ThrowEnumException(typeof(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), fieldNumber);
                                    break;
                                }
                        }
                        // As in the numeric readers, this is reached only after a matched operator
                        // value.
                        o.Operator = op;
                        break;
                    }
                case 3:
                    {
                        {
                            if ((object)o == null)
                            {
                                VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<string>> created = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<string>>)(object)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<string>>));
                                ProtoReader.NoteObject(created, (ProtoReader)reader);
                                o = created;
                            }

                            global::System.Collections.Generic.List<string> values = o.Value;
                            global::System.Collections.Generic.List<string> list = values;
                            // A null Value becomes a new list here. The do loop below always adds
                            // at least one entry, so a list created here is never empty.
                            if (values == null)
                                values = new global::System.Collections.Generic.List<string>();

                            // Strings are never packed, so only the repeated-header form is read;
                            // consecutive field 3 entries are collected in one pass.
                            fieldNumber = ((ProtoReader)reader).FieldNumber;
                            // Entries are appended in wire order, and duplicates are kept.
                            do
                                values.Add(((ProtoReader)reader).ReadString());
                            while (((ProtoReader)reader).TryReadFieldHeader(fieldNumber));

                            // An existing Value list is extended in place; only a newly created
                            // list is assigned back.
                            list = (object)list == values ? null : values;
                            if (list != null)
                                o.Value = list;

                            break;
                        }
                    }
            }
        }

        if ((object)o == null)
        {
            VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<string>> created = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<string>>)(object)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<string>>));
            ProtoReader.NoteObject(created, (ProtoReader)reader);
            o = created;
        }

        return o;
    }
}
