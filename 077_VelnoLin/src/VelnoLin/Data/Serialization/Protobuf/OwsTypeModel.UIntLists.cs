#pragma warning disable CS1591, CS0612, CS3021, IDE1006
namespace VelnoLin.Data.Serialization.Protobuf {
    public sealed partial class OwsTypeModel : global::ProtoBuf.Meta.TypeModel {
        /// <summary>
        /// Writes one filter element as up to three protobuf fields in field-number order: 1 = key,
        /// 2 = operator, 3 = one entry per list item. The list items are written unpacked, so each
        /// one carries its own field header.
        /// </summary>
        private static void Write(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint>> value, object state) {
            // Only the exact closed generic type is accepted. A subtype would carry members this
            // writer never emits, so it is rejected instead of being silently truncated.
            if ((object) ((object) value).GetType() != typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint>>)) ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint>>), ((object) value).GetType());
            string key = value.Key;
            // A null key is left out of the output entirely. The reader then never touches Key, so
            // it stays at whatever the uninitialized object holds.
            if (key != null) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, (global::ProtoBuf.ProtoWriter) state);
                global::ProtoBuf.ProtoWriter.WriteString(key, (global::ProtoBuf.ProtoWriter) state);
            }
            global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator op = value.Operator;
            // The operator field is always written, even when the key and list are absent. A
            // serialized element is therefore never empty; for example, In alone becomes the two
            // bytes 0x10 0x06.
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, (global::ProtoBuf.ProtoWriter) state);
            // The wire numbers 1 to 10 are fixed by this table, not by the enum's own numeric
            // values. Reordering or renumbering these cases breaks data already stored or in
            // flight, and the Read switch must stay in step with this one.
            switch (op) {
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 1, (global::ProtoBuf.ProtoWriter) state);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 2, (global::ProtoBuf.ProtoWriter) state);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 3, (global::ProtoBuf.ProtoWriter) state);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanEqualTo:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 4, (global::ProtoBuf.ProtoWriter) state);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanEqualTo:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 5, (global::ProtoBuf.ProtoWriter) state);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 6, (global::ProtoBuf.ProtoWriter) state);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 7, (global::ProtoBuf.ProtoWriter) state);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Between:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 8, (global::ProtoBuf.ProtoWriter) state);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotBetween:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 9, (global::ProtoBuf.ProtoWriter) state);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.KeyValuePair:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 10, (global::ProtoBuf.ProtoWriter) state);
                    break;
                // Any operator outside the ten listed, such as an integer cast to the enum, throws
                // rather than writing a number no reader can map back.
                default:
                    global::ProtoBuf.ProtoWriter.ThrowEnumException((global::ProtoBuf.ProtoWriter) state, (object) op);
                    break;
            }
            global::System.Collections.Generic.List<uint> values = value.Value;
            // A null list writes nothing, and so does an empty list. Both read back the same way,
            // because the reader only creates a list when at least one field-3 entry arrives.
            if (values != null) {
                using (global::System.Collections.Generic.List<uint>.Enumerator enumerator = values.GetEnumerator()) {
                    while (enumerator.MoveNext()) {
                        uint item = enumerator.Current;
                        // The header for field 3 as a varint is the single byte 0x18. Each value
                        // follows as a varint, so 300 costs three bytes in total: 0x18 0xAC 0x02.
                        global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, (global::ProtoBuf.ProtoWriter) state);
                        global::ProtoBuf.ProtoWriter.WriteUInt32(item, (global::ProtoBuf.ProtoWriter) state);
                    }
                }
            }
        }
        /// <summary>
        /// Fills in an existing instance or creates one, reading fields until the end of the
        /// message. Fields may arrive in any order and may repeat; a later key or operator
        /// overwrites an earlier one, and list entries accumulate.
        /// </summary>
        private static global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint>> Read(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint>> value, object state) {
            // The operator is kept across loop iterations and only stored when field 2 is present.
            // If field 2 is missing, Operator keeps the instance's current value.
            global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator op = default(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);
            int fieldNumber;
            while ((fieldNumber = ((global::ProtoBuf.ProtoReader) state).ReadFieldHeader()) > 0) switch (fieldNumber) {
                    case 1:
                        // The instance is created lazily, on the first field, so that a
                        // caller-supplied value is reused. GetUninitializedObject skips
                        // constructors and field initializers, so any member never read from the
                        // stream stays at its zero or null value.
                        if ((object) value == null) {
                            value = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint>>));
                            // The new object is registered with the reader straight away, before
                            // its fields are filled, so reference tracking in the reader can
                            // resolve it.
                            global::ProtoBuf.ProtoReader.NoteObject((object) value, (global::ProtoBuf.ProtoReader) state);
                        }
                        {
                            string key = ((global::ProtoBuf.ProtoReader) state).ReadString();
                            if (key != null) value.Key = key;
                        }
                        break;
                    case 2:
                        if ((object) value == null) {
                            value = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint>>));
                            global::ProtoBuf.ProtoReader.NoteObject((object) value, (global::ProtoBuf.ProtoReader) state);
                        }
                        {
                            int wireValue = ((global::ProtoBuf.ProtoReader) state).ReadInt32();
                            switch (wireValue) {
                                case 1:
                                    op = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual;
                                    break;
                                case 2:
                                    op = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan;
                                    break;
                                case 3:
                                    op = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan;
                                    break;
                                case 4:
                                    op = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanEqualTo;
                                    break;
                                case 5:
                                    op = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanEqualTo;
                                    break;
                                case 6:
                                    op = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In;
                                    break;
                                case 7:
                                    op = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn;
                                    break;
                                case 8:
                                    op = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Between;
                                    break;
                                case 9:
                                    op = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotBetween;
                                    break;
                                case 10:
                                    op = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.KeyValuePair;
                                    break;
                                // An unknown operator number throws instead of defaulting. A newer
                                // sender with extra operators therefore fails here rather than
                                // producing a filter with a different meaning.
                                default:
                                    ((global::ProtoBuf.ProtoReader) state).ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), wireValue);
                                    break;
                            }
                        }
                        value.Operator = op;
                        break;
                    case 3:
                        if ((object) value == null) {
                            value = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint>>));
                            global::ProtoBuf.ProtoReader.NoteObject((object) value, (global::ProtoBuf.ProtoReader) state);
                        }
                        {
                            // New values are appended to any list already present, and a list is
                            // only allocated when none exists. Reading into an instance whose list
                            // holds 1 and 2, then receiving 3, yields 1, 2, 3.
                            global::System.Collections.Generic.List<uint> list = value.Value;
                            global::System.Collections.Generic.List<uint> original = list;
                            if (list == null) list = new global::System.Collections.Generic.List<uint>();
                            // Both protobuf encodings of a repeated scalar are accepted. An
                            // unpacked stream repeats the field-3 header per item, as this class's
                            // Write produces. A packed stream carries one length-delimited block
                            // of varints.
                            if (((global::ProtoBuf.ProtoReader) state).WireType != global::ProtoBuf.WireType.String) {
                                int field = ((global::ProtoBuf.ProtoReader) state).FieldNumber;
                                // The do-while consumes the value whose header was already read,
                                // then keeps taking consecutive field-3 headers. Entries
                                // interrupted by other fields are picked up again when their case
                                // comes round.
                                do list.Add(((global::ProtoBuf.ProtoReader) state).ReadUInt32()); while (((global::ProtoBuf.ProtoReader) state).TryReadFieldHeader(field));
                            } else {
                                // The sub-item token must be passed to EndSubItem so the reader
                                // checks that the block was consumed exactly to its declared
                                // length.
                                global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem((global::ProtoBuf.ProtoReader) state);
                                while (global::ProtoBuf.ProtoReader.HasSubValue(global::ProtoBuf.WireType.Variant, (global::ProtoBuf.ProtoReader) state)) list.Add(((global::ProtoBuf.ProtoReader) state).ReadUInt32());
                                global::ProtoBuf.ProtoReader.EndSubItem(token, (global::ProtoBuf.ProtoReader) state);
                            }
                            // Value is assigned only when a fresh list was allocated. An existing
                            // list was already updated in place, so assigning it again would be
                            // redundant.
                            original = ((object) original) == ((object) list) ? null : list;
                            if (original != null) value.Value = original;
                        }
                        break;
                    // Unknown field numbers are skipped rather than rejected. This lets data from
                    // a sender with extra fields still be read.
                    default:
                        if ((object) value == null) {
                            value = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint>>));
                            global::ProtoBuf.ProtoReader.NoteObject((object) value, (global::ProtoBuf.ProtoReader) state);
                        }
                        ((global::ProtoBuf.ProtoReader) state).SkipField();
                        break;
                }
            // An empty message, with no fields at all, still returns a new uninitialized instance
            // rather than null.
            if ((object) value == null) {
                value = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint>>));
                global::ProtoBuf.ProtoReader.NoteObject((object) value, (global::ProtoBuf.ProtoReader) state);
            }
            return value;
        }
        /// <summary>
        /// This is the same layout as the uint list, for nullable items. Each item is unboxed to
        /// uint and written as a plain varint, so the wire format carries no marker for null.
        /// </summary>
        private static void Write(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint?>> value, object state) {
            if ((object) ((object) value).GetType() != typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint?>>)) ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint?>>), ((object) value).GetType());
            string key = value.Key;
            if (key != null) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, (global::ProtoBuf.ProtoWriter) state);
                global::ProtoBuf.ProtoWriter.WriteString(key, (global::ProtoBuf.ProtoWriter) state);
            }
            global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator op = value.Operator;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, (global::ProtoBuf.ProtoWriter) state);
            switch (op) {
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 1, (global::ProtoBuf.ProtoWriter) state);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 2, (global::ProtoBuf.ProtoWriter) state);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 3, (global::ProtoBuf.ProtoWriter) state);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanEqualTo:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 4, (global::ProtoBuf.ProtoWriter) state);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanEqualTo:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 5, (global::ProtoBuf.ProtoWriter) state);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 6, (global::ProtoBuf.ProtoWriter) state);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 7, (global::ProtoBuf.ProtoWriter) state);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Between:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 8, (global::ProtoBuf.ProtoWriter) state);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotBetween:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 9, (global::ProtoBuf.ProtoWriter) state);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.KeyValuePair:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 10, (global::ProtoBuf.ProtoWriter) state);
                    break;
                default:
                    global::ProtoBuf.ProtoWriter.ThrowEnumException((global::ProtoBuf.ProtoWriter) state, (object) op);
                    break;
            }
            global::System.Collections.Generic.List<uint?> values = value.Value;
            if (values != null) {
                // The list is walked through the non-generic enumerator, so each item comes back
                // boxed. The finally block disposes the enumerator only if it implements
                // IDisposable.
                global::System.Collections.IEnumerator enumerator = ((global::System.Collections.IEnumerable) values).GetEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        // Unboxing a boxed uint? to uint only succeeds when the item has a value.
                        uint item = (uint) enumerator.Current;
                        global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, (global::ProtoBuf.ProtoWriter) state);
                        global::ProtoBuf.ProtoWriter.WriteUInt32(item, (global::ProtoBuf.ProtoWriter) state);
                    }
                } finally {
                    global::System.IDisposable disposable;
                    if ((disposable = (object) enumerator as global::System.IDisposable) != null) disposable.Dispose();
                }
            }
        }
        /// <summary>
        /// This is the same logic as the uint list reader. Every value read is wrapped as a
        /// non-null uint?, so a list read back never contains null entries.
        /// </summary>
        private static global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint?>> Read(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint?>> value, object state) {
            // As in the other reader, the operator only reaches the instance when field 2 is
            // present.
            global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator op = default(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);
            int fieldNumber;
            while ((fieldNumber = ((global::ProtoBuf.ProtoReader) state).ReadFieldHeader()) > 0) switch (fieldNumber) {
                    case 1:
                        if ((object) value == null) {
                            value = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint?>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint?>>));
                            global::ProtoBuf.ProtoReader.NoteObject((object) value, (global::ProtoBuf.ProtoReader) state);
                        }
                        {
                            string key = ((global::ProtoBuf.ProtoReader) state).ReadString();
                            if (key != null) value.Key = key;
                        }
                        break;
                    case 2:
                        if ((object) value == null) {
                            value = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint?>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint?>>));
                            global::ProtoBuf.ProtoReader.NoteObject((object) value, (global::ProtoBuf.ProtoReader) state);
                        }
                        {
                            int wireValue = ((global::ProtoBuf.ProtoReader) state).ReadInt32();
                            switch (wireValue) {
                                case 1:
                                    op = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual;
                                    break;
                                case 2:
                                    op = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan;
                                    break;
                                case 3:
                                    op = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan;
                                    break;
                                case 4:
                                    op = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanEqualTo;
                                    break;
                                case 5:
                                    op = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanEqualTo;
                                    break;
                                case 6:
                                    op = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In;
                                    break;
                                case 7:
                                    op = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn;
                                    break;
                                case 8:
                                    op = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Between;
                                    break;
                                case 9:
                                    op = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotBetween;
                                    break;
                                case 10:
                                    op = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.KeyValuePair;
                                    break;
                                default:
                                    ((global::ProtoBuf.ProtoReader) state).ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), wireValue);
                                    break;
                            }
                        }
                        value.Operator = op;
                        break;
                    case 3:
                        if ((object) value == null) {
                            value = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint?>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint?>>));
                            global::ProtoBuf.ProtoReader.NoteObject((object) value, (global::ProtoBuf.ProtoReader) state);
                        }
                        {
                            // Values are appended to an existing list, and a new list is only
                            // created when Value is null.
                            global::System.Collections.Generic.List<uint?> list = value.Value;
                            global::System.Collections.Generic.List<uint?> original = list;
                            if (list == null) list = new global::System.Collections.Generic.List<uint?>();
                            // Both packed and unpacked field-3 encodings are accepted, as for the
                            // uint list.
                            if (((global::ProtoBuf.ProtoReader) state).WireType != global::ProtoBuf.WireType.String) {
                                int field = ((global::ProtoBuf.ProtoReader) state).FieldNumber;
                                do list.Add(new uint?(((global::ProtoBuf.ProtoReader) state).ReadUInt32())); while (((global::ProtoBuf.ProtoReader) state).TryReadFieldHeader(field));
                            } else {
                                global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem((global::ProtoBuf.ProtoReader) state);
                                while (global::ProtoBuf.ProtoReader.HasSubValue(global::ProtoBuf.WireType.Variant, (global::ProtoBuf.ProtoReader) state)) list.Add(new uint?(((global::ProtoBuf.ProtoReader) state).ReadUInt32()));
                                global::ProtoBuf.ProtoReader.EndSubItem(token, (global::ProtoBuf.ProtoReader) state);
                            }
                            // Value is assigned only when this call allocated the list.
                            original = ((object) original) == ((object) list) ? null : list;
                            if (original != null) value.Value = original;
                        }
                        break;
                    default:
                        if ((object) value == null) {
                            value = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint?>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint?>>));
                            global::ProtoBuf.ProtoReader.NoteObject((object) value, (global::ProtoBuf.ProtoReader) state);
                        }
                        ((global::ProtoBuf.ProtoReader) state).SkipField();
                        break;
                }
            // An empty message still yields a new uninitialized instance rather than null.
            if ((object) value == null) {
                value = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint?>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<uint?>>));
                global::ProtoBuf.ProtoReader.NoteObject((object) value, (global::ProtoBuf.ProtoReader) state);
            }
            return value;
        }
        /// <summary>
        /// This is the same layout for unsigned 64-bit items, using the same field numbers and
        /// operator table as the 32-bit writer. Large values take up to ten varint bytes each.
        /// </summary>
        private static void Write(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<ulong>> value, object state) {
            if ((object) ((object) value).GetType() != typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<ulong>>)) ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<ulong>>), ((object) value).GetType());
            string key = value.Key;
            if (key != null) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, (global::ProtoBuf.ProtoWriter) state);
                global::ProtoBuf.ProtoWriter.WriteString(key, (global::ProtoBuf.ProtoWriter) state);
            }
            global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator op = value.Operator;
            // The operator is always emitted, so a missing or unlisted operator throws before any
            // list item is written.
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, (global::ProtoBuf.ProtoWriter) state);
            switch (op) {
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 1, (global::ProtoBuf.ProtoWriter) state);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 2, (global::ProtoBuf.ProtoWriter) state);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 3, (global::ProtoBuf.ProtoWriter) state);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanEqualTo:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 4, (global::ProtoBuf.ProtoWriter) state);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanEqualTo:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 5, (global::ProtoBuf.ProtoWriter) state);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 6, (global::ProtoBuf.ProtoWriter) state);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 7, (global::ProtoBuf.ProtoWriter) state);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Between:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 8, (global::ProtoBuf.ProtoWriter) state);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotBetween:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 9, (global::ProtoBuf.ProtoWriter) state);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.KeyValuePair:
                    global::ProtoBuf.ProtoWriter.WriteInt32((int) 10, (global::ProtoBuf.ProtoWriter) state);
                    break;
                default:
                    global::ProtoBuf.ProtoWriter.ThrowEnumException((global::ProtoBuf.ProtoWriter) state, (object) op);
                    break;
            }
            global::System.Collections.Generic.List<ulong> values = value.Value;
            if (values != null) {
                using (global::System.Collections.Generic.List<ulong>.Enumerator enumerator = values.GetEnumerator()) {
                    while (enumerator.MoveNext()) {
                        ulong item = enumerator.Current;
                        // Items are unpacked varints under field 3, written in list order. A
                        // reader that keeps order gets the same sequence back.
                        global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, (global::ProtoBuf.ProtoWriter) state);
                        global::ProtoBuf.ProtoWriter.WriteUInt64(item, (global::ProtoBuf.ProtoWriter) state);
                    }
                }
            }
        }
    }
}
#pragma warning restore CS1591, CS0612, CS3021, IDE1006
