using VelnoLin.Data.Serialization.Protobuf;
using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Serialization.Protobuf
{
    using global::ProtoBuf;
    using global::ProtoBuf.Meta;

    public sealed partial class OwsTypeModel : TypeModel
    {
        /// <summary>
        /// Only this exact closed generic is accepted. A subtype is rejected because only the three
        /// fields below would be written, and any extra state on the subtype would be silently
        /// lost.
        /// </summary>
        private static void Write(Dto.Protobuf.Contracts.QueryElementSurrogate<bool> o, object @as)
        {
            if (o.GetType() != typeof(Dto.Protobuf.Contracts.QueryElementSurrogate<bool>))
            {
                ThrowUnexpectedSubtype(typeof(Dto.Protobuf.Contracts.QueryElementSurrogate<bool>), o.GetType());
            }
            // A null Key omits field 1 entirely. On read, an absent field leaves Key as it was:
            // null on a freshly created object, or the caller's value when merging into an
            // existing one.
            string val = o.Key;
            if (val != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, (ProtoWriter)@as);
                ProtoWriter.WriteString(val, (ProtoWriter)@as);
            }
            Tools.Extensions.Query.Contracts.QueryOperator val2 = o.Operator;
            // Field 2 is always written, so every operator the element holds must appear in the
            // table below.
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, (ProtoWriter)@as);
            // The wire numbers 1 to 10 are an explicit table rather than the enum's underlying
            // values. Renumbering an enum member therefore does not change the format. Changing a
            // number here breaks the other tier unless the matching Read switch changes with it.
            switch (val2)
            {
                case Tools.Extensions.Query.Contracts.QueryOperator.Equal:
                    ProtoWriter.WriteInt32(1, (ProtoWriter)@as);
                    break;
                case Tools.Extensions.Query.Contracts.QueryOperator.EqualCI:
                    ProtoWriter.WriteInt32(2, (ProtoWriter)@as);
                    break;
                case Tools.Extensions.Query.Contracts.QueryOperator.Contains:
                    ProtoWriter.WriteInt32(3, (ProtoWriter)@as);
                    break;
                case Tools.Extensions.Query.Contracts.QueryOperator.ContainsCI:
                    ProtoWriter.WriteInt32(4, (ProtoWriter)@as);
                    break;
                case Tools.Extensions.Query.Contracts.QueryOperator.StartsWith:
                    ProtoWriter.WriteInt32(5, (ProtoWriter)@as);
                    break;
                case Tools.Extensions.Query.Contracts.QueryOperator.StartsWithCI:
                    ProtoWriter.WriteInt32(6, (ProtoWriter)@as);
                    break;
                case Tools.Extensions.Query.Contracts.QueryOperator.EndsWith:
                    ProtoWriter.WriteInt32(7, (ProtoWriter)@as);
                    break;
                case Tools.Extensions.Query.Contracts.QueryOperator.EndsWithCI:
                    ProtoWriter.WriteInt32(8, (ProtoWriter)@as);
                    break;
                case Tools.Extensions.Query.Contracts.QueryOperator.NotEqual:
                    ProtoWriter.WriteInt32(9, (ProtoWriter)@as);
                    break;
                case Tools.Extensions.Query.Contracts.QueryOperator.NotEqualCI:
                    ProtoWriter.WriteInt32(10, (ProtoWriter)@as);
                    break;
                // Any operator value without an entry, such as a combined or out-of-range enum
                // value, throws rather than writing a number the reader cannot map. The field
                // header has already been written at this point.
                default:
                    ProtoWriter.ThrowEnumException((ProtoWriter)@as, (object)val2);
                    break;
            }
            // Value is written even when it is false. The reader therefore always sees field 3 for
            // this type and sets Value explicitly.
            bool item = o.Value;
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, (ProtoWriter)@as);
            ProtoWriter.WriteBoolean(item, (ProtoWriter)@as);
        }

        /// <summary>
        /// Reads one element, merging into o when the caller passes an existing instance and
        /// creating one otherwise. The loop runs until ReadFieldHeader returns 0, which marks the
        /// end of this message. Fields may arrive in any order, and a repeated field overwrites the
        /// earlier value.
        /// </summary>
        private static Dto.Protobuf.Contracts.QueryElementSurrogate<bool> Read(Dto.Protobuf.Contracts.QueryElementSurrogate<bool> o, object @as)
        {
            // This holds the last decoded operator. It is only assigned from a valid wire number
            // before being copied into o.Operator, since invalid numbers throw.
            Tools.Extensions.Query.Contracts.QueryOperator val2 = default;
            int num;
            while ((num = ((ProtoReader)@as).ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        // The instance is created lazily on the first field. It is then registered
                        // with the reader so reference tracking sees the same object that receives
                        // the field values.
                        if (o == null)
                        {
                            // GetUninitializedObject runs no constructor and no field
                            // initialisers. Members start as null, zero or false rather than any
                            // defaults set in code.
                            Dto.Protobuf.Contracts.QueryElementSurrogate<bool> obj = (Dto.Protobuf.Contracts.QueryElementSurrogate<bool>)BclHelpers.GetUninitializedObject(typeof(Dto.Protobuf.Contracts.QueryElementSurrogate<bool>));
                            ProtoReader.NoteObject((object)obj, (ProtoReader)@as);
                            o = obj;
                        }
                        // A null result leaves any existing Key untouched instead of clearing it.
                        string str = ((ProtoReader)@as).ReadString();
                        if (str != null)
                        {
                            o.Key = str;
                        }
                        break;
                    case 2:
                        {
                            if (o == null)
                            {
                                Dto.Protobuf.Contracts.QueryElementSurrogate<bool> obj3 = (Dto.Protobuf.Contracts.QueryElementSurrogate<bool>)BclHelpers.GetUninitializedObject(typeof(Dto.Protobuf.Contracts.QueryElementSurrogate<bool>));
                                ProtoReader.NoteObject((object)obj3, (ProtoReader)@as);
                                o = obj3;
                            }
                            int num2 = ((ProtoReader)@as).ReadInt32();
                            // This must stay the exact inverse of the table in Write. For example,
                            // wire value 5 maps back to StartsWith.
                            switch (num2)
                            {
                                case 1:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.Equal;
                                    break;
                                case 2:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.EqualCI;
                                    break;
                                case 3:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.Contains;
                                    break;
                                case 4:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.ContainsCI;
                                    break;
                                case 5:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.StartsWith;
                                    break;
                                case 6:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.StartsWithCI;
                                    break;
                                case 7:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.EndsWith;
                                    break;
                                case 8:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.EndsWithCI;
                                    break;
                                case 9:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.NotEqual;
                                    break;
                                case 10:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.NotEqualCI;
                                    break;
                                // An unknown operator number fails the whole read instead of
                                // defaulting. A newer sender that adds operators cannot be read
                                // here until this table is extended.
                                default:
                                    ((ProtoReader)@as).ThrowEnumException(typeof(Tools.Extensions.Query.Contracts.QueryOperator), num2);
                                    break;
                            }
                            Tools.Extensions.Query.Contracts.QueryOperator val3 = val2;
                            o.Operator = val3;
                            break;
                        }
                    case 3:
                        if (o == null)
                        {
                            Dto.Protobuf.Contracts.QueryElementSurrogate<bool> obj2 = (Dto.Protobuf.Contracts.QueryElementSurrogate<bool>)BclHelpers.GetUninitializedObject(typeof(Dto.Protobuf.Contracts.QueryElementSurrogate<bool>));
                            ProtoReader.NoteObject((object)obj2, (ProtoReader)@as);
                            o = obj2;
                        }
                        // The varint is read as a boolean, so a 0 becomes false and a nonzero
                        // value becomes true.
                        bool val8 = ((ProtoReader)@as).ReadBoolean();
                        o.Value = val8;
                        break;
                    // Unknown field numbers are skipped rather than rejected. Data from a sender
                    // with additional fields still reads, and those fields are dropped.
                    default:
                        if (o == null)
                        {
                            Dto.Protobuf.Contracts.QueryElementSurrogate<bool> obj5 = (Dto.Protobuf.Contracts.QueryElementSurrogate<bool>)BclHelpers.GetUninitializedObject(typeof(Dto.Protobuf.Contracts.QueryElementSurrogate<bool>));
                            ProtoReader.NoteObject((object)obj5, (ProtoReader)@as);
                            o = obj5;
                        }
                        ((ProtoReader)@as).SkipField();
                        break;
                }
            }

            // An empty message with no fields still yields a non-null element, with Key null,
            // Value false and Operator at the enum's zero value.
            if (o == null)
            {
                Dto.Protobuf.Contracts.QueryElementSurrogate<bool> obj6 = (Dto.Protobuf.Contracts.QueryElementSurrogate<bool>)BclHelpers.GetUninitializedObject(typeof(Dto.Protobuf.Contracts.QueryElementSurrogate<bool>));
                ProtoReader.NoteObject((object)obj6, (ProtoReader)@as);
                o = obj6;
            }

            return o;
        }

        /// <summary>
        /// Same layout as the bool variant. The difference is that a null Value is represented by
        /// leaving field 3 out.
        /// </summary>
        private static void Write(Dto.Protobuf.Contracts.QueryElementSurrogate<bool?> o, object @as)
        {
            // Exact-type check for the nullable variant. Subtypes would lose any state beyond the
            // three fields.
            if (o.GetType() != typeof(Dto.Protobuf.Contracts.QueryElementSurrogate<bool?>))
            {
                ThrowUnexpectedSubtype(typeof(Dto.Protobuf.Contracts.QueryElementSurrogate<bool?>), o.GetType());
            }
            // A null Key omits field 1. The reader then leaves Key unchanged.
            string val = o.Key;
            if (val != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, (ProtoWriter)@as);
                ProtoWriter.WriteString(val, (ProtoWriter)@as);
            }
            Tools.Extensions.Query.Contracts.QueryOperator val2 = o.Operator;
            // The operator is always written, using the same fixed 1 to 10 table as the other
            // element types. All three tables must stay in step.
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, (ProtoWriter)@as);
            switch (val2)
            {
                case Tools.Extensions.Query.Contracts.QueryOperator.Equal:
                    ProtoWriter.WriteInt32(1, (ProtoWriter)@as);
                    break;
                case Tools.Extensions.Query.Contracts.QueryOperator.EqualCI:
                    ProtoWriter.WriteInt32(2, (ProtoWriter)@as);
                    break;
                case Tools.Extensions.Query.Contracts.QueryOperator.Contains:
                    ProtoWriter.WriteInt32(3, (ProtoWriter)@as);
                    break;
                case Tools.Extensions.Query.Contracts.QueryOperator.ContainsCI:
                    ProtoWriter.WriteInt32(4, (ProtoWriter)@as);
                    break;
                case Tools.Extensions.Query.Contracts.QueryOperator.StartsWith:
                    ProtoWriter.WriteInt32(5, (ProtoWriter)@as);
                    break;
                case Tools.Extensions.Query.Contracts.QueryOperator.StartsWithCI:
                    ProtoWriter.WriteInt32(6, (ProtoWriter)@as);
                    break;
                case Tools.Extensions.Query.Contracts.QueryOperator.EndsWith:
                    ProtoWriter.WriteInt32(7, (ProtoWriter)@as);
                    break;
                case Tools.Extensions.Query.Contracts.QueryOperator.EndsWithCI:
                    ProtoWriter.WriteInt32(8, (ProtoWriter)@as);
                    break;
                case Tools.Extensions.Query.Contracts.QueryOperator.NotEqual:
                    ProtoWriter.WriteInt32(9, (ProtoWriter)@as);
                    break;
                case Tools.Extensions.Query.Contracts.QueryOperator.NotEqualCI:
                    ProtoWriter.WriteInt32(10, (ProtoWriter)@as);
                    break;
                // Operators without a wire number throw. The field header for field 2 has already
                // been emitted.
                default:
                    ProtoWriter.ThrowEnumException((ProtoWriter)@as, (object)val2);
                    break;
            }
            // Only a value that is present is written. A null Value produces no field 3, so a
            // reader creating a fresh object sees null. A reader merging into an existing object
            // keeps that object's previous Value.
            bool? nullable = o.Value;
            if (nullable.HasValue)
            {
                bool val3 = nullable.GetValueOrDefault();
                ProtoWriter.WriteFieldHeader(3, WireType.Variant, (ProtoWriter)@as);
                ProtoWriter.WriteBoolean(val3, (ProtoWriter)@as);
            }
        }

        /// <summary>
        /// Reads a nullable-bool element, with the same merge and lazy-creation rules as the bool
        /// reader.
        /// </summary>
        private static Dto.Protobuf.Contracts.QueryElementSurrogate<bool?> Read(Dto.Protobuf.Contracts.QueryElementSurrogate<bool?> o, object @as)
        {
            Tools.Extensions.Query.Contracts.QueryOperator val2 = default;
            int num;
            // The loop ends when ReadFieldHeader returns 0. Fields can come in any order, and a
            // later occurrence overwrites an earlier one.
            while ((num = ((ProtoReader)@as).ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        if (o == null)
                        {
                            // The object is created without running constructors, so Value starts
                            // as null and Key as null.
                            Dto.Protobuf.Contracts.QueryElementSurrogate<bool?> obj = (Dto.Protobuf.Contracts.QueryElementSurrogate<bool?>)BclHelpers.GetUninitializedObject(typeof(Dto.Protobuf.Contracts.QueryElementSurrogate<bool?>));
                            ProtoReader.NoteObject((object)obj, (ProtoReader)@as);
                            o = obj;
                        }
                        // A null string keeps the existing Key.
                        string str = ((ProtoReader)@as).ReadString();
                        if (str != null)
                        {
                            o.Key = str;
                        }
                        break;
                    case 2:
                        {
                            if (o == null)
                            {
                                Dto.Protobuf.Contracts.QueryElementSurrogate<bool?> obj3 = (Dto.Protobuf.Contracts.QueryElementSurrogate<bool?>)BclHelpers.GetUninitializedObject(typeof(Dto.Protobuf.Contracts.QueryElementSurrogate<bool?>));
                                ProtoReader.NoteObject((object)obj3, (ProtoReader)@as);
                                o = obj3;
                            }
                            int num2 = ((ProtoReader)@as).ReadInt32();
                            // This is the inverse of the Write table. For example, 9 maps to
                            // NotEqual and 10 to NotEqualCI.
                            switch (num2)
                            {
                                case 1:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.Equal;
                                    break;
                                case 2:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.EqualCI;
                                    break;
                                case 3:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.Contains;
                                    break;
                                case 4:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.ContainsCI;
                                    break;
                                case 5:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.StartsWith;
                                    break;
                                case 6:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.StartsWithCI;
                                    break;
                                case 7:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.EndsWith;
                                    break;
                                case 8:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.EndsWithCI;
                                    break;
                                case 9:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.NotEqual;
                                    break;
                                case 10:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.NotEqualCI;
                                    break;
                                // Unknown operator numbers abort the read.
                                default:
                                    ((ProtoReader)@as).ThrowEnumException(typeof(Tools.Extensions.Query.Contracts.QueryOperator), num2);
                                    break;
                            }
                            Tools.Extensions.Query.Contracts.QueryOperator val3 = val2;
                            o.Operator = val3;
                            break;
                        }
                    case 3:
                        if (o == null)
                        {
                            Dto.Protobuf.Contracts.QueryElementSurrogate<bool?> obj2 = (Dto.Protobuf.Contracts.QueryElementSurrogate<bool?>)BclHelpers.GetUninitializedObject(typeof(Dto.Protobuf.Contracts.QueryElementSurrogate<bool?>));
                            ProtoReader.NoteObject((object)obj2, (ProtoReader)@as);
                            o = obj2;
                        }
                        // When field 3 is present, the result is always true or false, never null.
                        // Null can only come from the field being absent.
                        bool? val8 = ((ProtoReader)@as).ReadBoolean();
                        o.Value = val8;
                        break;
                    // Unrecognised fields are skipped so that additional fields from other senders
                    // do not break reading.
                    default:
                        if (o == null)
                        {
                            Dto.Protobuf.Contracts.QueryElementSurrogate<bool?> obj5 = (Dto.Protobuf.Contracts.QueryElementSurrogate<bool?>)BclHelpers.GetUninitializedObject(typeof(Dto.Protobuf.Contracts.QueryElementSurrogate<bool?>));
                            ProtoReader.NoteObject((object)obj5, (ProtoReader)@as);
                            o = obj5;
                        }
                        ((ProtoReader)@as).SkipField();
                        break;
                }
            }

            // With no fields at all, the result has a null Key, a null Value and the zero
            // operator.
            if (o == null)
            {
                Dto.Protobuf.Contracts.QueryElementSurrogate<bool?> obj6 = (Dto.Protobuf.Contracts.QueryElementSurrogate<bool?>)BclHelpers.GetUninitializedObject(typeof(Dto.Protobuf.Contracts.QueryElementSurrogate<bool?>));
                ProtoReader.NoteObject((object)obj6, (ProtoReader)@as);
                o = obj6;
            }

            return o;
        }

        /// <summary>
        /// Byte variant. The layout matches the bool variant, with field 3 carried as a varint
        /// holding the byte.
        /// </summary>
        private static void Write(Dto.Protobuf.Contracts.QueryElementSurrogate<byte> o, object @as)
        {
            // Exact-type check. A subtype would serialise as this type, and its own state would be
            // lost.
            if (o.GetType() != typeof(Dto.Protobuf.Contracts.QueryElementSurrogate<byte>))
            {
                ThrowUnexpectedSubtype(typeof(Dto.Protobuf.Contracts.QueryElementSurrogate<byte>), o.GetType());
            }
            // A null Key omits field 1, and the reader leaves Key unchanged.
            string val = o.Key;
            if (val != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, (ProtoWriter)@as);
                ProtoWriter.WriteString(val, (ProtoWriter)@as);
            }
            Tools.Extensions.Query.Contracts.QueryOperator val2 = o.Operator;
            // The operator is always written. Its numbers must match the bool and nullable tables
            // and the Read switch below.
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, (ProtoWriter)@as);
            switch (val2)
            {
                case Tools.Extensions.Query.Contracts.QueryOperator.Equal:
                    ProtoWriter.WriteInt32(1, (ProtoWriter)@as);
                    break;
                case Tools.Extensions.Query.Contracts.QueryOperator.EqualCI:
                    ProtoWriter.WriteInt32(2, (ProtoWriter)@as);
                    break;
                case Tools.Extensions.Query.Contracts.QueryOperator.Contains:
                    ProtoWriter.WriteInt32(3, (ProtoWriter)@as);
                    break;
                case Tools.Extensions.Query.Contracts.QueryOperator.ContainsCI:
                    ProtoWriter.WriteInt32(4, (ProtoWriter)@as);
                    break;
                case Tools.Extensions.Query.Contracts.QueryOperator.StartsWith:
                    ProtoWriter.WriteInt32(5, (ProtoWriter)@as);
                    break;
                case Tools.Extensions.Query.Contracts.QueryOperator.StartsWithCI:
                    ProtoWriter.WriteInt32(6, (ProtoWriter)@as);
                    break;
                case Tools.Extensions.Query.Contracts.QueryOperator.EndsWith:
                    ProtoWriter.WriteInt32(7, (ProtoWriter)@as);
                    break;
                case Tools.Extensions.Query.Contracts.QueryOperator.EndsWithCI:
                    ProtoWriter.WriteInt32(8, (ProtoWriter)@as);
                    break;
                case Tools.Extensions.Query.Contracts.QueryOperator.NotEqual:
                    ProtoWriter.WriteInt32(9, (ProtoWriter)@as);
                    break;
                case Tools.Extensions.Query.Contracts.QueryOperator.NotEqualCI:
                    ProtoWriter.WriteInt32(10, (ProtoWriter)@as);
                    break;
                // An operator with no wire number throws after the field header has been written.
                default:
                    ProtoWriter.ThrowEnumException((ProtoWriter)@as, (object)val2);
                    break;
            }
            // Value is always written, including 0, so the reader sets it explicitly. For example,
            // byte 200 is written as a two-byte varint, while values up to 127 take one byte.
            byte item = o.Value;
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, (ProtoWriter)@as);
            ProtoWriter.WriteByte(item, (ProtoWriter)@as);
        }

        /// <summary>
        /// Reads a byte element, merging into o or creating an uninitialised instance, with the
        /// same field rules as the other readers.
        /// </summary>
        private static Dto.Protobuf.Contracts.QueryElementSurrogate<byte> Read(Dto.Protobuf.Contracts.QueryElementSurrogate<byte> o, object @as)
        {
            Tools.Extensions.Query.Contracts.QueryOperator val2 = default;
            int num;
            // The loop ends at field header 0, which marks the end of the message. A repeated
            // field overwrites the earlier value.
            while ((num = ((ProtoReader)@as).ReadFieldHeader()) > 0)
            {
                switch (num)
                {
                    case 1:
                        if (o == null)
                        {
                            // No constructor runs, so Value starts at 0 and Key at null.
                            Dto.Protobuf.Contracts.QueryElementSurrogate<byte> obj = (Dto.Protobuf.Contracts.QueryElementSurrogate<byte>)BclHelpers.GetUninitializedObject(typeof(Dto.Protobuf.Contracts.QueryElementSurrogate<byte>));
                            ProtoReader.NoteObject((object)obj, (ProtoReader)@as);
                            o = obj;
                        }
                        // A null string leaves Key as it was.
                        string str = ((ProtoReader)@as).ReadString();
                        if (str != null)
                        {
                            o.Key = str;
                        }
                        break;
                    case 2:
                        {
                            if (o == null)
                            {
                                Dto.Protobuf.Contracts.QueryElementSurrogate<byte> obj3 = (Dto.Protobuf.Contracts.QueryElementSurrogate<byte>)BclHelpers.GetUninitializedObject(typeof(Dto.Protobuf.Contracts.QueryElementSurrogate<byte>));
                                ProtoReader.NoteObject((object)obj3, (ProtoReader)@as);
                                o = obj3;
                            }
                            int num2 = ((ProtoReader)@as).ReadInt32();
                            // This is the inverse of the Write table and must change together with
                            // it.
                            switch (num2)
                            {
                                case 1:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.Equal;
                                    break;
                                case 2:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.EqualCI;
                                    break;
                                case 3:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.Contains;
                                    break;
                                case 4:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.ContainsCI;
                                    break;
                                case 5:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.StartsWith;
                                    break;
                                case 6:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.StartsWithCI;
                                    break;
                                case 7:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.EndsWith;
                                    break;
                                case 8:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.EndsWithCI;
                                    break;
                                case 9:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.NotEqual;
                                    break;
                                case 10:
                                    val2 = Tools.Extensions.Query.Contracts.QueryOperator.NotEqualCI;
                                    break;
                                // An unknown operator number fails the whole read.
                                default:
                                    ((ProtoReader)@as).ThrowEnumException(typeof(Tools.Extensions.Query.Contracts.QueryOperator), num2);
                                    break;
                            }
                            Tools.Extensions.Query.Contracts.QueryOperator val3 = val2;
                            o.Operator = val3;
                            break;
                        }
                    case 3:
                        if (o == null)
                        {
                            Dto.Protobuf.Contracts.QueryElementSurrogate<byte> obj2 = (Dto.Protobuf.Contracts.QueryElementSurrogate<byte>)BclHelpers.GetUninitializedObject(typeof(Dto.Protobuf.Contracts.QueryElementSurrogate<byte>));
                            ProtoReader.NoteObject((object)obj2, (ProtoReader)@as);
                            o = obj2;
                        }
                        // Field 3 is read as a varint narrowed to a byte.
                        byte val8 = ((ProtoReader)@as).ReadByte();
                        o.Value = val8;
                        break;
                    // Unknown fields are skipped, so additional fields from a sender are tolerated
                    // and dropped.
                    default:
                        if (o == null)
                        {
                            Dto.Protobuf.Contracts.QueryElementSurrogate<byte> obj5 = (Dto.Protobuf.Contracts.QueryElementSurrogate<byte>)BclHelpers.GetUninitializedObject(typeof(Dto.Protobuf.Contracts.QueryElementSurrogate<byte>));
                            ProtoReader.NoteObject((object)obj5, (ProtoReader)@as);
                            o = obj5;
                        }
                        ((ProtoReader)@as).SkipField();
                        break;
                }
            }

            // An empty message still produces an element, with Key null, Value 0 and the operator
            // at the enum's zero value.
            if (o == null)
            {
                Dto.Protobuf.Contracts.QueryElementSurrogate<byte> obj6 = (Dto.Protobuf.Contracts.QueryElementSurrogate<byte>)BclHelpers.GetUninitializedObject(typeof(Dto.Protobuf.Contracts.QueryElementSurrogate<byte>));
                ProtoReader.NoteObject((object)obj6, (ProtoReader)@as);
                o = obj6;
            }

            return o;
        }
    }
}
