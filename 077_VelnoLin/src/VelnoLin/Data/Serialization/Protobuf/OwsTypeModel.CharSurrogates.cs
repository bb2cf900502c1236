#pragma warning disable CS1591, CS0612, CS3021, IDE1006
namespace VelnoLin.Data.Serialization.Protobuf
{

    public sealed partial class OwsTypeModel : global::ProtoBuf.Meta.TypeModel
    {
        /// <summary>
        /// Writes the fields in order: key as field 1, operator as field 2, value as field 3. Field
        /// numbers and wire types must match the Read method below.
        /// </summary>
        private static void Write(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<byte?> obj, global::ProtoBuf.ProtoWriter dest)
        {
            // Only this exact closed generic type is serialized here; a derived type would carry
            // fields this method does not know, so it is rejected.
            if (obj.GetType() != typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<byte?>)) ThrowUnexpectedSubtype(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<byte?>), obj.GetType());
            {
                global::System.String fieldVal = (global::System.String)((obj).Key);
                // A null key is omitted entirely, and the reader then leaves Key unset, so null
                // survives a round trip while an empty string is written and read back as empty.
                if (fieldVal != null)
                {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
                    global::ProtoBuf.ProtoWriter.WriteString(fieldVal, dest);
                }
            }
            {
                global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator fieldVal = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)((obj).Operator);
                // The operator field header is written before the switch, so an unmapped operator
                // fails after the header is already in the output; the writer is left holding a
                // partial element.
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
                {
                    // Operator numbers on the wire are fixed by this switch rather than by the
                    // enum's underlying values, so reordering or renumbering the enum does not
                    // change the format, but changing these numbers breaks existing data.
                    switch (fieldVal)
                    {
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal: global::ProtoBuf.ProtoWriter.WriteInt32(1, dest); break;
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual: global::ProtoBuf.ProtoWriter.WriteInt32(2, dest); break;
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In: global::ProtoBuf.ProtoWriter.WriteInt32(3, dest); break;
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn: global::ProtoBuf.ProtoWriter.WriteInt32(4, dest); break;
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan: global::ProtoBuf.ProtoWriter.WriteInt32(5, dest); break;
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan: global::ProtoBuf.ProtoWriter.WriteInt32(6, dest); break;
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual: global::ProtoBuf.ProtoWriter.WriteInt32(7, dest); break;
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual: global::ProtoBuf.ProtoWriter.WriteInt32(8, dest); break;
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains: global::ProtoBuf.ProtoWriter.WriteInt32(9, dest); break;
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.And: global::ProtoBuf.ProtoWriter.WriteInt32(10, dest); break;
                        // Any operator outside the ten listed values cannot be encoded and raises
                        // an error instead of writing an unknown number.
                        default:
                            global::ProtoBuf.ProtoWriter.ThrowEnumException(dest, fieldVal);
                            break;
                    }
                }
            }
            // Field 3 is written only when the nullable byte has a value, so a null value and an
            // absent field are the same thing on the wire.
            if ((obj).Value != null)
            {
                // The null-coalescing default is never taken because of the check above; it only
                // unwraps the nullable to a plain byte.
                global::System.Byte fieldVal = (global::System.Byte)((obj).Value ?? default(global::System.Byte));
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
                // A byte is written as a varint, so values 0 to 127 take one byte and 128 to 255
                // take two; for example 200 is sent as two bytes.
                global::ProtoBuf.ProtoWriter.WriteByte((global::System.Byte)(fieldVal), dest);
            }
        }
        /// <summary>
        /// Reads fields in whatever order they arrive and fills an existing instance if one is
        /// passed in, otherwise creates one; later occurrences of a field overwrite earlier ones.
        /// </summary>
        private static VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<byte?> Read(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<byte?> obj, global::ProtoBuf.ProtoReader source)
        {
            // The operator starts as Equal, so an element with no field 2 on the wire reads back
            // as Equal.
            global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal;
            int fieldNumber;
            while ((fieldNumber = source.ReadFieldHeader()) > 0)
            {
                switch (fieldNumber)
                {
                    case 1:
                        // The object is created lazily on the first field that arrives and
                        // registered with NoteObject, so that reference tracking in the reader can
                        // resolve it.
                        if (obj is null) global::ProtoBuf.ProtoReader.NoteObject(obj = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<byte?>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<byte?>)), source);
                        {
                            global::System.String val = source.ReadString();
                            // ReadString is not expected to give null, but the guard keeps Key
                            // untouched if it does.
                            if (val != null)
                            {
                                (obj).Key = val;
                            }
                        }
                        break;
                    case 2:
                        if (obj is null) global::ProtoBuf.ProtoReader.NoteObject(obj = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<byte?>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<byte?>)), source);
                        {
                            // The operator is read as a signed Int32 to match WriteInt32 on the
                            // writing side; the valid range is 1 to 10.
                            int tmp = source.ReadInt32();
                            switch ((int)tmp)
                            {
                                case 1: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal; break;
                                case 2: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual; break;
                                case 3: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In; break;
                                case 4: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn; break;
                                case 5: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan; break;
                                case 6: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan; break;
                                case 7: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual; break;
                                case 8: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual; break;
                                case 9: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains; break;
                                case 10: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.And; break;
                                default:
                                    // An unknown operator number on the wire raises an error
                                    // instead of being kept as a raw enum value, so both sides
                                    // must share the same operator table.
                                    source.ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), tmp);
                                    break;
                            }
                        }
                        (obj).Operator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)fieldVal0;
                        break;
                    case 3:
                        if (obj is null) global::ProtoBuf.ProtoReader.NoteObject(obj = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<byte?>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<byte?>)), source);
                        (obj).Value = (global::System.Byte?)source.ReadByte();
                        break;
                    default:
                        // Unknown field numbers are skipped rather than rejected, so data written
                        // by a newer contract with extra fields can still be read.
                        if (obj is null) global::ProtoBuf.ProtoReader.NoteObject(obj = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<byte?>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<byte?>)), source);
                        source.SkipField();
                        break;
                }
            }
            // An empty message still yields an instance rather than null, with Key unset, Operator
            // default and Value unset.
            if (obj is null) global::ProtoBuf.ProtoReader.NoteObject(obj = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<byte?>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<byte?>)), source);
            return obj;
        }
        /// <summary>
        /// Same layout as the byte? element, but the value is a non-nullable char, so field 3 is
        /// always emitted.
        /// </summary>
        private static void Write(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char> obj, global::ProtoBuf.ProtoWriter dest)
        {
            if (obj.GetType() != typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char>)) ThrowUnexpectedSubtype(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char>), obj.GetType());
            {
                global::System.String fieldVal = (global::System.String)((obj).Key);
                if (fieldVal != null)
                {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
                    global::ProtoBuf.ProtoWriter.WriteString(fieldVal, dest);
                }
            }
            {
                global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator fieldVal = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)((obj).Operator);
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
                {
                    switch (fieldVal)
                    {
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal: global::ProtoBuf.ProtoWriter.WriteInt32(1, dest); break;
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual: global::ProtoBuf.ProtoWriter.WriteInt32(2, dest); break;
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In: global::ProtoBuf.ProtoWriter.WriteInt32(3, dest); break;
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn: global::ProtoBuf.ProtoWriter.WriteInt32(4, dest); break;
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan: global::ProtoBuf.ProtoWriter.WriteInt32(5, dest); break;
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan: global::ProtoBuf.ProtoWriter.WriteInt32(6, dest); break;
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual: global::ProtoBuf.ProtoWriter.WriteInt32(7, dest); break;
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual: global::ProtoBuf.ProtoWriter.WriteInt32(8, dest); break;
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains: global::ProtoBuf.ProtoWriter.WriteInt32(9, dest); break;
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.And: global::ProtoBuf.ProtoWriter.WriteInt32(10, dest); break;
                        default:
                            global::ProtoBuf.ProtoWriter.ThrowEnumException(dest, fieldVal);
                            break;
                    }
                }
            }
            // For char the value field is written unconditionally, even when it is the default
            // character, so field 3 is always present; a reader that misses field 3 keeps whatever
            // the uninitialized object held.
            global::System.Char val = (global::System.Char)((obj).Value);
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
            // A char is sent as its UTF-16 code unit through WriteUInt16, so the range is 0 to
            // 65535; for example 'A' goes out as varint 65, one byte on the wire.
            global::ProtoBuf.ProtoWriter.WriteUInt16((global::System.UInt16)val, dest);
        }
        private static VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char> Read(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char> obj, global::ProtoBuf.ProtoReader source)
        {
            global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal;
            int fieldNumber;
            while ((fieldNumber = source.ReadFieldHeader()) > 0)
            {
                switch (fieldNumber)
                {
                    case 1:
                        if (obj is null) global::ProtoBuf.ProtoReader.NoteObject(obj = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char>)), source);
                        {
                            global::System.String val = source.ReadString();
                            if (val != null)
                            {
                                (obj).Key = val;
                            }
                        }
                        break;
                    case 2:
                        if (obj is null) global::ProtoBuf.ProtoReader.NoteObject(obj = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char>)), source);
                        {
                            int tmp = source.ReadInt32();
                            switch ((int)tmp)
                            {
                                case 1: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal; break;
                                case 2: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual; break;
                                case 3: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In; break;
                                case 4: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn; break;
                                case 5: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan; break;
                                case 6: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan; break;
                                case 7: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual; break;
                                case 8: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual; break;
                                case 9: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains; break;
                                case 10: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.And; break;
                                default:
                                    source.ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), tmp);
                                    break;
                            }
                        }
                        (obj).Operator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)fieldVal0;
                        break;
                    case 3:
                        if (obj is null) global::ProtoBuf.ProtoReader.NoteObject(obj = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char>)), source);
                        (obj).Value = (global::System.Char)(global::System.Char)source.ReadUInt16();
                        break;
                    default:
                        if (obj is null) global::ProtoBuf.ProtoReader.NoteObject(obj = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char>)), source);
                        source.SkipField();
                        break;
                }
            }
            // An empty message gives a char element whose Value is the default character.
            if (obj is null) global::ProtoBuf.ProtoReader.NoteObject(obj = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char>)), source);
            return obj;
        }
        /// <summary>
        /// Same layout as the char element, except that a null value omits field 3.
        /// </summary>
        private static void Write(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char?> obj, global::ProtoBuf.ProtoWriter dest)
        {
            if (obj.GetType() != typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char?>)) ThrowUnexpectedSubtype(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char?>), obj.GetType());
            {
                global::System.String fieldVal = (global::System.String)((obj).Key);
                if (fieldVal != null)
                {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
                    global::ProtoBuf.ProtoWriter.WriteString(fieldVal, dest);
                }
            }
            {
                global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator fieldVal = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)((obj).Operator);
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
                {
                    switch (fieldVal)
                    {
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal: global::ProtoBuf.ProtoWriter.WriteInt32(1, dest); break;
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual: global::ProtoBuf.ProtoWriter.WriteInt32(2, dest); break;
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In: global::ProtoBuf.ProtoWriter.WriteInt32(3, dest); break;
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn: global::ProtoBuf.ProtoWriter.WriteInt32(4, dest); break;
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan: global::ProtoBuf.ProtoWriter.WriteInt32(5, dest); break;
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan: global::ProtoBuf.ProtoWriter.WriteInt32(6, dest); break;
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual: global::ProtoBuf.ProtoWriter.WriteInt32(7, dest); break;
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual: global::ProtoBuf.ProtoWriter.WriteInt32(8, dest); break;
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains: global::ProtoBuf.ProtoWriter.WriteInt32(9, dest); break;
                        case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.And: global::ProtoBuf.ProtoWriter.WriteInt32(10, dest); break;
                        default:
                            global::ProtoBuf.ProtoWriter.ThrowEnumException(dest, fieldVal);
                            break;
                    }
                }
            }
            // For char? a null value omits field 3 entirely, so a round trip of a null value
            // relies on the reader never assigning Value when field 3 is absent.
            if ((obj).Value != null)
            {
                global::System.Char fieldVal = (global::System.Char)((obj).Value ?? default(global::System.Char));
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
                global::ProtoBuf.ProtoWriter.WriteUInt16((global::System.UInt16)fieldVal, dest);
            }
        }
        private static VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char?> Read(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char?> obj, global::ProtoBuf.ProtoReader source)
        {
            global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal;
            int fieldNumber;
            while ((fieldNumber = source.ReadFieldHeader()) > 0)
            {
                switch (fieldNumber)
                {
                    case 1:
                        if (obj is null) global::ProtoBuf.ProtoReader.NoteObject(obj = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char?>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char?>)), source);
                        {
                            global::System.String val = source.ReadString();
                            if (val != null)
                            {
                                (obj).Key = val;
                            }
                        }
                        break;
                    case 2:
                        if (obj is null) global::ProtoBuf.ProtoReader.NoteObject(obj = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char?>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char?>)), source);
                        {
                            int tmp = source.ReadInt32();
                            switch ((int)tmp)
                            {
                                case 1: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal; break;
                                case 2: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual; break;
                                case 3: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In; break;
                                case 4: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn; break;
                                case 5: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan; break;
                                case 6: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan; break;
                                case 7: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual; break;
                                case 8: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual; break;
                                case 9: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains; break;
                                case 10: fieldVal0 = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.And; break;
                                default:
                                    source.ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), tmp);
                                    break;
                            }
                        }
                        (obj).Operator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)fieldVal0;
                        break;
                    case 3:
                        if (obj is null) global::ProtoBuf.ProtoReader.NoteObject(obj = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char?>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char?>)), source);
                        (obj).Value = (global::System.Char?)(global::System.Char)source.ReadUInt16();
                        break;
                    default:
                        if (obj is null) global::ProtoBuf.ProtoReader.NoteObject(obj = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char?>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char?>)), source);
                        source.SkipField();
                        break;
                }
            }
            if (obj is null) global::ProtoBuf.ProtoReader.NoteObject(obj = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char?>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<char?>)), source);
            return obj;
        }
    }
}
#pragma warning restore CS1591, CS0612, CS3021, IDE1006
