using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Protobuf.Contracts;
using VelnoLin.Tools.Extensions.Query.Contracts;
using ProtoBuf;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf
{
    public sealed partial class OwsTypeModel : TypeModel
    {
        // Type is: VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<System.Byte>>
        private static QueryElementSurrogate<List<byte>> Read(QueryElementSurrogate<List<byte>> obj, global::System.Object as_)
        {
            int index;
            // ReadFieldHeader returns 0 at the end of the message or sub-item, which ends the
            // loop.
            while ((index = ((ProtoReader)as_).ReadFieldHeader()) > 0)
            {
                switch (index)
                {
                    case 1:
                        {
                            // Item is: Key, Type is: string
                            System.String variable = default(System.String);

                            // The instance is created lazily on the first field. The same block is
                            // repeated in every case, so obj is never null when a member is
                            // assigned.
                            if (obj == null)
                            {
                                // GetUninitializedObject skips every constructor. Field
                                // initializers and constructor defaults do not run, so members not
                                // present on the wire stay null or zero.
                                var uninitializedObject = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Byte>>)BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Byte>>));
                                // The new instance is registered with the reader before any member
                                // is filled. Reference tracking can then resolve this object if it
                                // is referred to while it is being read.
                                ProtoReader.NoteObject(uninitializedObject, ((global::ProtoBuf.ProtoReader)as_));
                                obj = uninitializedObject;
                            }

                            variable = ((ProtoReader)as_).ReadString();
                            // ReadString is not expected to give null. The check only guards
                            // against overwriting Key with null.
                            if (variable != null)
                            {
                                obj.Key = variable;
                            }

                            continue;
                        }


                    case 2:
                        {
                            // Item is: Operator, Type is: VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator
                            global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator variable = default(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);

                            if (obj == null)
                            {
                                var uninitializedObject = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Byte>>)BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Byte>>));
                                ProtoReader.NoteObject(uninitializedObject, ((global::ProtoBuf.ProtoReader)as_));
                                obj = uninitializedObject;
                            }
                            int value = ((ProtoReader)as_).ReadInt32();
                            // Wire values are shifted down by one to get the enum value: 1 becomes
                            // operator 0, and 10 becomes operator 9. Any other value, including 0,
                            // throws instead of being stored.
                            switch (value)
                            {
                                default:
                                    ((ProtoReader)as_).ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), value);
                                    break;
                                case 1: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)0; break;
                                case 2: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)1; break;
                                case 3: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)2; break;
                                case 4: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)3; break;
                                case 5: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)4; break;
                                case 6: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)5; break;
                                case 7: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)6; break;
                                case 8: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)7; break;
                                case 9: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)8; break;
                                case 10: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)9; break;
                            }
                            obj.Operator = variable;
                            continue;
                        }


                    case 3:
                        {
                            // Item is: Value, Type is: List<System.Byte>
                            System.Collections.Generic.List<System.Byte> variable = default(System.Collections.Generic.List<System.Byte>);
                            bool modified = false;
                            if (obj == null)
                            {
                                var uninitializedObject = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Byte>>)BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Byte>>));
                                ProtoReader.NoteObject(uninitializedObject, ((global::ProtoBuf.ProtoReader)as_));
                                obj = uninitializedObject;
                            }
                            (variable) = obj.Value;
                            if (variable == null)
                            {
                                modified = true;
                                variable = new System.Collections.Generic.List<System.Byte>();
                            }

                            // A length-delimited header means a packed block: all the bytes come
                            // as varints inside one length prefix. Any other wire type means one
                            // element per field 3 header.
                            if (((ProtoReader)as_).WireType == WireType.String)
                            {
                                var token = ProtoReader.StartSubItem(((ProtoReader)as_));
                                // This reads varints until the packed length is used up. A
                                // zero-length block adds nothing, but the list still exists
                                // afterwards.
                                while (ProtoReader.HasSubValue(WireType.Variant, ((ProtoReader)as_)))
                                {
                                    variable.Add(((ProtoReader)as_).ReadByte());
                                }
                                ProtoReader.EndSubItem(token, ((ProtoReader)as_));
                            }
                            else
                            {
                                // In unpacked form, the first element's header has already been
                                // read. The loop keeps going while the next header is also field
                                // 3, so a run such as 3,3,3 becomes three elements. A different
                                // field ends the run and is handled by the outer loop.
                                int field = ((ProtoReader)as_).FieldNumber;
                                do
                                {
                                    variable.Add(((ProtoReader)as_).ReadByte());
                                }
                                while (((ProtoReader)as_).TryReadFieldHeader(field));
                            }
                            // Value is assigned only when a new list was made. A list that already
                            // existed was filled in place, so it needs no assignment.
                            if (modified)
                            {
                                obj.Value = variable;
                            }

                            continue;
                        }


                    // Unknown field numbers are skipped. This lets newer senders add fields
                    // without breaking this reader.
                    default:
                        {
                            if (obj == null)
                            {
                                var uninitializedObject = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Byte>>)BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Byte>>));
                                ProtoReader.NoteObject(uninitializedObject, ((global::ProtoBuf.ProtoReader)as_));
                                obj = uninitializedObject;
                            }
                            ((ProtoReader)as_).SkipField();
                            continue;
                        }
                }
            }
            // An empty message still produces an instance, so this method never returns null.
            if (obj == null)
            {
                var uninitializedObject = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Byte>>)BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Byte>>));
                ProtoReader.NoteObject(uninitializedObject, ((global::ProtoBuf.ProtoReader)as_));
                obj = uninitializedObject;
            }
            return obj;
        }


        // Type is: VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<System.Byte?>>
        private static QueryElementSurrogate<List<byte?>> Read(QueryElementSurrogate<List<byte?>> obj, global::System.Object as_)
        {
            int index;
            while ((index = ((ProtoReader)as_).ReadFieldHeader()) > 0)
            {
                switch (index)
                {
                    case 1:
                        {
                            // Item is: Key, Type is: string
                            System.String variable = default(System.String);

                            if (obj == null)
                            {
                                var uninitializedObject = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Byte?>>)BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Byte?>>));
                                ProtoReader.NoteObject(uninitializedObject, ((global::ProtoBuf.ProtoReader)as_));
                                obj = uninitializedObject;
                            }

                            variable = ((ProtoReader)as_).ReadString();
                            if (variable != null)
                            {
                                obj.Key = variable;
                            }

                            continue;
                        }


                    case 2:
                        {
                            // Item is: Operator, Type is: VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator
                            global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator variable = default(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);

                            if (obj == null)
                            {
                                var uninitializedObject = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Byte?>>)BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Byte?>>));
                                ProtoReader.NoteObject(uninitializedObject, ((global::ProtoBuf.ProtoReader)as_));
                                obj = uninitializedObject;
                            }
                            int value = ((ProtoReader)as_).ReadInt32();
                            // Same mapping as the other readers: wire value minus one gives the
                            // enum value, and unmapped values throw.
                            switch (value)
                            {
                                default:
                                    ((ProtoReader)as_).ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), value);
                                    break;
                                case 1: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)0; break;
                                case 2: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)1; break;
                                case 3: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)2; break;
                                case 4: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)3; break;
                                case 5: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)4; break;
                                case 6: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)5; break;
                                case 7: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)6; break;
                                case 8: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)7; break;
                                case 9: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)8; break;
                                case 10: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)9; break;
                            }
                            obj.Operator = variable;
                            continue;
                        }


                    case 3:
                        {
                            // Item is: Value, Type is: List<System.Byte?>
                            System.Collections.Generic.List<System.Byte?> variable = default(System.Collections.Generic.List<System.Byte?>);
                            bool modified = false;
                            if (obj == null)
                            {
                                var uninitializedObject = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Byte?>>)BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Byte?>>));
                                ProtoReader.NoteObject(uninitializedObject, ((global::ProtoBuf.ProtoReader)as_));
                                obj = uninitializedObject;
                            }
                            (variable) = obj.Value;
                            if (variable == null)
                            {
                                modified = true;
                                variable = new System.Collections.Generic.List<System.Byte?>();
                            }

                            // Packed and unpacked forms are both accepted, as in the byte list
                            // reader.
                            if (((ProtoReader)as_).WireType == WireType.String)
                            {
                                var token = ProtoReader.StartSubItem(((ProtoReader)as_));
                                while (ProtoReader.HasSubValue(WireType.Variant, ((ProtoReader)as_)))
                                {
                                    // Each byte is stored as a non-null byte?. Nothing on the wire
                                    // stands for a null element, so a list read here never
                                    // contains null.
                                    variable.Add(((ProtoReader)as_).ReadByte());
                                }
                                ProtoReader.EndSubItem(token, ((ProtoReader)as_));
                            }
                            else
                            {
                                // Same unpacked run as in the byte list: elements are read while
                                // the next header is field 3.
                                int field = ((ProtoReader)as_).FieldNumber;
                                do
                                {
                                    variable.Add(((ProtoReader)as_).ReadByte());
                                }
                                while (((ProtoReader)as_).TryReadFieldHeader(field));
                            }
                            if (modified)
                            {
                                obj.Value = variable;
                            }

                            continue;
                        }


                    default:
                        {
                            if (obj == null)
                            {
                                var uninitializedObject = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Byte?>>)BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Byte?>>));
                                ProtoReader.NoteObject(uninitializedObject, ((global::ProtoBuf.ProtoReader)as_));
                                obj = uninitializedObject;
                            }
                            ((ProtoReader)as_).SkipField();
                            continue;
                        }
                }
            }
            if (obj == null)
            {
                var uninitializedObject = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Byte?>>)BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Byte?>>));
                ProtoReader.NoteObject(uninitializedObject, ((global::ProtoBuf.ProtoReader)as_));
                obj = uninitializedObject;
            }
            return obj;
        }
        // Type is: VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<System.Byte?>>
        private static void Write(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Byte?>> obj, global::System.Object as_)
        {
            // Only the exact closed generic type can be written here. A derived instance would
            // lose its extra members on the wire, so it throws instead of silently writing a
            // partial message.
            if (obj.GetType() != typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Byte?>>))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Byte?>>), obj.GetType());
            }
            // Write Key

            if (obj.Key != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, ((ProtoWriter)as_));
                ProtoWriter.WriteString(obj.Key, ((ProtoWriter)as_));
            }

            // The field 2 header is written before the operator value is checked. If an operator
            // has no case below, the exception is raised after this header is already in the
            // output, so that stream is left incomplete.
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, ((ProtoWriter)as_));
            // The wire value is always the enum value plus one: operator 0 goes out as 1, and
            // operator 9 as 10. This must stay the exact inverse of the switch in the Read
            // methods, or values will shift by one on the round trip.
            switch (obj.Operator)
            {
                // Operators outside 0..9 have no wire mapping and throw. A new QueryOperator
                // member needs a case here and in every Read method.
                default:
                    ProtoWriter.ThrowEnumException(((ProtoWriter)as_), obj.Operator);
                    break;
                case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)0:
                    ProtoWriter.WriteInt32(1, (ProtoWriter)as_);
                    break;
                case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)1:
                    ProtoWriter.WriteInt32(2, (ProtoWriter)as_);
                    break;
                case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)2:
                    ProtoWriter.WriteInt32(3, (ProtoWriter)as_);
                    break;
                case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)3:
                    ProtoWriter.WriteInt32(4, (ProtoWriter)as_);
                    break;
                case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)4:
                    ProtoWriter.WriteInt32(5, (ProtoWriter)as_);
                    break;
                case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)5:
                    ProtoWriter.WriteInt32(6, (ProtoWriter)as_);
                    break;
                case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)6:
                    ProtoWriter.WriteInt32(7, (ProtoWriter)as_);
                    break;
                case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)7:
                    ProtoWriter.WriteInt32(8, (ProtoWriter)as_);
                    break;
                case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)8:
                    ProtoWriter.WriteInt32(9, (ProtoWriter)as_);
                    break;
                case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)9:
                    ProtoWriter.WriteInt32(10, (ProtoWriter)as_);
                    break;
            }

            // A null list writes nothing for field 3. An empty list also writes nothing. On the
            // wire both look the same, so the reader sees no Value field in either case.
            if (obj.Value != null)
            {
                // Each element gets its own field 3 header, so the list is written unpacked. The
                // reader accepts this form as well as the packed form.
                foreach (var _ in obj.Value)
                {
                    ProtoWriter.WriteFieldHeader(3, WireType.Variant, ((ProtoWriter)as_));
                    ProtoWriter.WriteByte(_.Value, ((ProtoWriter)as_));
                }
            }

        }


        // Type is: VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<System.Char>>
        private static QueryElementSurrogate<List<char>> Read(QueryElementSurrogate<List<char>> obj, global::System.Object as_)
        {
            int index;
            while ((index = ((ProtoReader)as_).ReadFieldHeader()) > 0)
            {
                switch (index)
                {
                    case 1:
                        {
                            // Item is: Key, Type is: string
                            System.String variable = default(System.String);

                            if (obj == null)
                            {
                                var uninitializedObject = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Char>>)BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Char>>));
                                ProtoReader.NoteObject(uninitializedObject, ((global::ProtoBuf.ProtoReader)as_));
                                obj = uninitializedObject;
                            }

                            variable = ((ProtoReader)as_).ReadString();
                            if (variable != null)
                            {
                                obj.Key = variable;
                            }

                            continue;
                        }


                    case 2:
                        {
                            // Item is: Operator, Type is: VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator
                            global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator variable = default(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);

                            if (obj == null)
                            {
                                var uninitializedObject = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Char>>)BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Char>>));
                                ProtoReader.NoteObject(uninitializedObject, ((global::ProtoBuf.ProtoReader)as_));
                                obj = uninitializedObject;
                            }
                            int value = ((ProtoReader)as_).ReadInt32();
                            // The operator mapping must match the writer: wire value 1 is operator
                            // 0, and so on up to 10, which is operator 9.
                            switch (value)
                            {
                                default:
                                    ((ProtoReader)as_).ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), value);
                                    break;
                                case 1: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)0; break;
                                case 2: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)1; break;
                                case 3: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)2; break;
                                case 4: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)3; break;
                                case 5: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)4; break;
                                case 6: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)5; break;
                                case 7: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)6; break;
                                case 8: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)7; break;
                                case 9: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)8; break;
                                case 10: variable = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)9; break;
                            }
                            obj.Operator = variable;
                            continue;
                        }


                    case 3:
                        {
                            // Item is: Value, Type is: List<System.Char>
                            System.Collections.Generic.List<System.Char> variable = default(System.Collections.Generic.List<System.Char>);
                            bool modified = false;
                            if (obj == null)
                            {
                                var uninitializedObject = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Char>>)BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Char>>));
                                ProtoReader.NoteObject(uninitializedObject, ((global::ProtoBuf.ProtoReader)as_));
                                obj = uninitializedObject;
                            }
                            (variable) = obj.Value;
                            // A list already on the object is appended to. A new list is attached
                            // only when none was there.
                            if (variable == null)
                            {
                                modified = true;
                                variable = new System.Collections.Generic.List<System.Char>();
                            }

                            if (((ProtoReader)as_).WireType == WireType.String)
                            {
                                var token = ProtoReader.StartSubItem(((ProtoReader)as_));
                                while (ProtoReader.HasSubValue(WireType.Variant, ((ProtoReader)as_)))
                                {
                                    // Each char travels as its UTF-16 code unit in a UInt16
                                    // varint. For example, 'A' is 65 on the wire and is cast back
                                    // to 'A' here.
                                    variable.Add((System.Char)(((ProtoReader)as_).ReadUInt16()));
                                }
                                ProtoReader.EndSubItem(token, ((ProtoReader)as_));
                            }
                            else
                            {
                                int field = ((ProtoReader)as_).FieldNumber;
                                do
                                {
                                    // Same conversion in unpacked form: one UInt16 varint per
                                    // field 3 header, read while the next header is still field 3.
                                    variable.Add((System.Char)(((ProtoReader)as_).ReadUInt16()));
                                }
                                while (((ProtoReader)as_).TryReadFieldHeader(field));
                            }
                            if (modified)
                            {
                                obj.Value = variable;
                            }

                            continue;
                        }


                    default:
                        {
                            if (obj == null)
                            {
                                var uninitializedObject = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Char>>)BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Char>>));
                                ProtoReader.NoteObject(uninitializedObject, ((global::ProtoBuf.ProtoReader)as_));
                                obj = uninitializedObject;
                            }
                            ((ProtoReader)as_).SkipField();
                            continue;
                        }
                }
            }
            // A message with no fields still returns a new, constructor-less instance rather than
            // null.
            if (obj == null)
            {
                var uninitializedObject = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Char>>)BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Char>>));
                ProtoReader.NoteObject(uninitializedObject, ((global::ProtoBuf.ProtoReader)as_));
                obj = uninitializedObject;
            }
            return obj;
        }
        // Type is: VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<System.Char>>
        private static void Write(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Char>> obj, global::System.Object as_)
        {
            if (obj.GetType() != typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Char>>))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Char>>), obj.GetType());
            }
            // Write Key

            if (obj.Key != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, ((ProtoWriter)as_));
                ProtoWriter.WriteString(obj.Key, ((ProtoWriter)as_));
            }

            ProtoWriter.WriteFieldHeader(2, WireType.Variant, ((ProtoWriter)as_));
            switch (obj.Operator)
            {
                default:
                    ProtoWriter.ThrowEnumException(((ProtoWriter)as_), obj.Operator);
                    break;
                case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)0:
                    ProtoWriter.WriteInt32(1, (ProtoWriter)as_);
                    break;
                case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)1:
                    ProtoWriter.WriteInt32(2, (ProtoWriter)as_);
                    break;
                case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)2:
                    ProtoWriter.WriteInt32(3, (ProtoWriter)as_);
                    break;
                case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)3:
                    ProtoWriter.WriteInt32(4, (ProtoWriter)as_);
                    break;
                case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)4:
                    ProtoWriter.WriteInt32(5, (ProtoWriter)as_);
                    break;
                case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)5:
                    ProtoWriter.WriteInt32(6, (ProtoWriter)as_);
                    break;
                case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)6:
                    ProtoWriter.WriteInt32(7, (ProtoWriter)as_);
                    break;
                case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)7:
                    ProtoWriter.WriteInt32(8, (ProtoWriter)as_);
                    break;
                case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)8:
                    ProtoWriter.WriteInt32(9, (ProtoWriter)as_);
                    break;
                case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)9:
                    ProtoWriter.WriteInt32(10, (ProtoWriter)as_);
                    break;
            }

            // A null list writes no field 3. An empty list writes none either, so the two cannot
            // be told apart after reading.
            if (obj.Value != null)
            {
                foreach (var _ in obj.Value)
                {
                    ProtoWriter.WriteFieldHeader(3, WireType.Variant, ((ProtoWriter)as_));
                    // The char is written as its 16-bit code unit. 'A' is written as 65 and takes
                    // one varint byte, while code units of 128 and above take two or three bytes.
                    ProtoWriter.WriteUInt16((System.UInt16)(_), ((ProtoWriter)as_));
                }
            }

        }
    }
}
