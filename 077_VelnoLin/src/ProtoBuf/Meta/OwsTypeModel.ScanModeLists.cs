using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf
{
    public sealed partial class OwsTypeModel: TypeModel
    {
        /// <summary>
        /// Reads one query element whose value is a list of order execution modes. Field 1 is the
        /// key, field 2 the operator, field 3 the modes, and any other field is skipped. Fields may
        /// arrive in any order or more than once; a later key or operator overwrites an earlier
        /// one, and mode entries keep adding to the list.
        /// </summary>
        private static global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderExecutionMode>> Read(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderExecutionMode>> surrogate, object reader)
        {
            // Declared outside the loop, so an operator field that fails to match any case leaves
            // this holding the default or the previously read operator. The default branch throws,
            // so in practice that stale value is never stored.
            global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator _Operator = default;
            // Shared by both list-reading branches. Each branch assigns it before adding it,
            // unless the enum check throws first.
            global::VelnoLin.Tools.Order.OrderExecutionMode _item = default;
            global::System.Int32 fieldNumber;
            // A field header of zero or less means the end of the current message or sub-item, so
            // the loop stops there.
            while ((fieldNumber = ((global::ProtoBuf.ProtoReader) reader).ReadFieldHeader()) > 0)
            {
                global::System.String _Key;
                switch (fieldNumber)
                {
                    case 1:
                        // The instance is created lazily on the first field seen. A caller that
                        // passes an existing surrogate has it filled in place rather than
                        // replaced.
                        if ((object) surrogate == null)
                        {
                            // Uses an uninitialized object, so no constructor runs. Field
                            // initializers and constructor defaults are therefore absent, and
                            // Value stays null until field 3 supplies it.
                            surrogate = ((global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderExecutionMode>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderExecutionMode>>)));
                            // The new object is registered with the reader as soon as it exists,
                            // before any of its fields are read, so any handling the reader does
                            // with noted objects can see it.
                            global::ProtoBuf.ProtoReader.NoteObject((object) surrogate, (global::ProtoBuf.ProtoReader) reader);
                        }
                        _Key = ((global::ProtoBuf.ProtoReader) reader).ReadString();
                        // A null read leaves an earlier key in place. A non-null read always
                        // overwrites.
                        if (_Key != null)
                            surrogate.Key = _Key;
                        continue;
                    case 2:
                        if ((object) surrogate == null)
                        {
                            surrogate = ((global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderExecutionMode>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderExecutionMode>>)));
                            global::ProtoBuf.ProtoReader.NoteObject((object) surrogate, (global::ProtoBuf.ProtoReader) reader);
                        }
                        // Wire values 1 to 10 are fixed by the cases below and must match the
                        // writer's table exactly. Renumbering or reordering the enum members does
                        // not change the wire format, but changing these numbers breaks data that
                        // is already stored.
                        global::System.Int32 _operatorValue = ((global::ProtoBuf.ProtoReader) reader).ReadInt32();
                        switch (_operatorValue)
                        {
                            case 1:
                                _Operator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.HasSubset;
                                break;
                            case 2:
                                _Operator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Any;
                                break;
                            case 3:
                                _Operator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals;
                                break;
                            case 4:
                                _Operator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith;
                                break;
                            case 5:
                                _Operator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith;
                                break;
                            case 6:
                                _Operator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains;
                                break;
                            case 7:
                                _Operator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan;
                                break;
                            case 8:
                                _Operator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEquals;
                                break;
                            case 9:
                                _Operator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan;
                                break;
                            case 10:
                                _Operator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEquals;
                                break;
                            // Any value outside 1 to 10, including 0, makes the reader throw, so
                            // an unknown operator aborts the whole message instead of defaulting.
                            default:
                                ((global::ProtoBuf.ProtoReader) reader).ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), _operatorValue);
                                break;
                        }
                        surrogate.Operator = _Operator;
                        continue;
                    case 3:
                        if ((object) surrogate == null)
                        {
                            surrogate = ((global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderExecutionMode>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderExecutionMode>>)));
                            global::ProtoBuf.ProtoReader.NoteObject((object) surrogate, (global::ProtoBuf.ProtoReader) reader);
                        }
                        // An existing list is reused and appended to, so elements already in a
                        // caller-supplied surrogate stay at the front of the list.
                        global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderExecutionMode> _Value = surrogate.Value;
                        global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderExecutionMode> _original = _Value;
                        if (_Value == null)
                            _Value = new global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderExecutionMode>();
                        int field;
                        int _itemValue;
                        // Repeated enums can arrive one value per field header, as unpacked
                        // varints, or as a single length-delimited block of varints, known as
                        // packed. This check accepts both forms for field 3.
                        if (((global::ProtoBuf.ProtoReader) reader).WireType != ProtoBuf.WireType.String)
                        {
                            field = ((global::ProtoBuf.ProtoReader) reader).FieldNumber;
                            // Unpacked form: keep reading values while the next header is again
                            // field 3. Entries of field 3 that are split apart by other fields are
                            // handled by later passes through the outer loop and appended to the
                            // same list.
                            do
                            {
                                _itemValue = ((global::ProtoBuf.ProtoReader) reader).ReadInt32();
                                switch (_itemValue)
                                {
                                    // Only 1 and 2 are valid execution mode values. Anything else
                                    // throws, so a single bad entry fails the whole read.
                                    case 1:
                                        _item = global::VelnoLin.Tools.Order.OrderExecutionMode.Backward;
                                        break;
                                    case 2:
                                        _item = global::VelnoLin.Tools.Order.OrderExecutionMode.Forward;
                                        break;
                                    default:
                                        ((global::ProtoBuf.ProtoReader) reader).ThrowEnumException(typeof(global::VelnoLin.Tools.Order.OrderExecutionMode), _itemValue);
                                        break;
                                }
                                _Value.Add(_item);
                            }
                            while (((global::ProtoBuf.ProtoReader) reader).TryReadFieldHeader(field));
                        }
                        else
                        {
                            // Packed form: values are read until the length-delimited block is
                            // used up. An empty block adds nothing, but the list is still created.
                            global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem((global::ProtoBuf.ProtoReader) reader);
                            while (global::ProtoBuf.ProtoReader.HasSubValue(ProtoBuf.WireType.Variant, (global::ProtoBuf.ProtoReader) reader))
                            {
                                _itemValue = ((global::ProtoBuf.ProtoReader) reader).ReadInt32();
                                switch (_itemValue)
                                {
                                    case 1:
                                        _item = global::VelnoLin.Tools.Order.OrderExecutionMode.Backward;
                                        break;
                                    case 2:
                                        _item = global::VelnoLin.Tools.Order.OrderExecutionMode.Forward;
                                        break;
                                    default:
                                        ((global::ProtoBuf.ProtoReader) reader).ThrowEnumException(typeof(global::VelnoLin.Tools.Order.OrderExecutionMode), _itemValue);
                                        break;
                                }
                                _Value.Add(_item);
                            }
                            // Closing the sub-item checks that the block was consumed exactly. It
                            // must run before the outer loop reads the next header.
                            global::ProtoBuf.ProtoReader.EndSubItem(token, (global::ProtoBuf.ProtoReader) reader);
                        }
                        // The property is assigned only when a new list was created. When the
                        // existing list was reused, it has already been changed in place, and
                        // assigning it again is skipped.
                        _original = (object) _original == (object) _Value ? null : _Value;
                        if (_original != null)
                            surrogate.Value = _original;
                        continue;
                    default:
                        // Unknown fields still create the instance, so a message that holds only
                        // unknown fields produces an empty surrogate rather than null.
                        if ((object) surrogate == null)
                        {
                            surrogate = ((global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderExecutionMode>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderExecutionMode>>)));
                            global::ProtoBuf.ProtoReader.NoteObject((object) surrogate, (global::ProtoBuf.ProtoReader) reader);
                        }
                        ((global::ProtoBuf.ProtoReader) reader).SkipField();
                        continue;
                }
            }
            // An empty message, one with no fields at all, still returns a non-null instance with
            // a null key, the default operator and a null Value.
            if ((object) surrogate == null)
            {
                surrogate = ((global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderExecutionMode>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderExecutionMode>>)));
                global::ProtoBuf.ProtoReader.NoteObject((object) surrogate, (global::ProtoBuf.ProtoReader) reader);
            }
            return surrogate;
        }

        /// <summary>
        /// Writes a scan-mode element. The key goes in field 1 only when it is not null, and the
        /// operator goes in field 2 every time. Each list entry goes in field 3 as its own varint
        /// field, never packed. The reader accepts both packed and unpacked input, so the two forms
        /// round-trip.
        /// </summary>
        private static void Write(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.ScanMode>> surrogate, object writer)
        {
            // Only this exact type may be written. A subclass is rejected rather than having its
            // extra state silently dropped.
            if ((object) ((object) surrogate).GetType() != (object) typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.ScanMode>>))
                global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.ScanMode>>), ((object) surrogate).GetType());
            string key = surrogate.Key;
            if (key != null)
            {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, (global::ProtoBuf.ProtoWriter) writer);
                global::ProtoBuf.ProtoWriter.WriteString(key, (global::ProtoBuf.ProtoWriter) writer);
            }
            global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator _operator = surrogate.Operator;
            // The operator is always written, even when it holds the enum's default. A default
            // that is not one of the ten mapped members throws below, so an unset operator cannot
            // be serialized.
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, (global::ProtoBuf.ProtoWriter) writer);
            // These numbers must stay the same as the reader's operator table. For example,
            // GreaterThan is written as 7 and read back from 7.
            switch (_operator)
            {
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.HasSubset:
                    global::ProtoBuf.ProtoWriter.WriteInt32(1, (global::ProtoBuf.ProtoWriter) writer);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Any:
                    global::ProtoBuf.ProtoWriter.WriteInt32(2, (global::ProtoBuf.ProtoWriter) writer);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals:
                    global::ProtoBuf.ProtoWriter.WriteInt32(3, (global::ProtoBuf.ProtoWriter) writer);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith:
                    global::ProtoBuf.ProtoWriter.WriteInt32(4, (global::ProtoBuf.ProtoWriter) writer);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith:
                    global::ProtoBuf.ProtoWriter.WriteInt32(5, (global::ProtoBuf.ProtoWriter) writer);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains:
                    global::ProtoBuf.ProtoWriter.WriteInt32(6, (global::ProtoBuf.ProtoWriter) writer);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan:
                    global::ProtoBuf.ProtoWriter.WriteInt32(7, (global::ProtoBuf.ProtoWriter) writer);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEquals:
                    global::ProtoBuf.ProtoWriter.WriteInt32(8, (global::ProtoBuf.ProtoWriter) writer);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan:
                    global::ProtoBuf.ProtoWriter.WriteInt32(9, (global::ProtoBuf.ProtoWriter) writer);
                    break;
                case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEquals:
                    global::ProtoBuf.ProtoWriter.WriteInt32(10, (global::ProtoBuf.ProtoWriter) writer);
                    break;
                default:
                    global::ProtoBuf.ProtoWriter.ThrowEnumException((global::ProtoBuf.ProtoWriter) writer, (object) _operator);
                    break;
            }
            global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.ScanMode> _value = surrogate.Value;
            // A null list writes nothing for field 3. An empty list writes nothing as well, so
            // both read back as a null Value, not as an empty list.
            if (_value == null)
                return;
            // Each entry repeats the field 3 header. Three modes produce three separate field 3
            // varints, for example values 1, 4 and 6.
            foreach (global::VelnoLin.Tools.Order.ScanMode _item in _value)
            {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, (global::ProtoBuf.ProtoWriter) writer);
                switch (_item)
                {
                    case global::VelnoLin.Tools.Order.ScanMode.ConfirmedOnly:
                        global::ProtoBuf.ProtoWriter.WriteInt32(1, (global::ProtoBuf.ProtoWriter) writer);
                        break;
                    case global::VelnoLin.Tools.Order.ScanMode.ConfirmedAndPending:
                        global::ProtoBuf.ProtoWriter.WriteInt32(2, (global::ProtoBuf.ProtoWriter) writer);
                        break;
                    case global::VelnoLin.Tools.Order.ScanMode.ConfirmedAndPendingAndMempool:
                        global::ProtoBuf.ProtoWriter.WriteInt32(3, (global::ProtoBuf.ProtoWriter) writer);
                        break;
                    case global::VelnoLin.Tools.Order.ScanMode.PendingOnly:
                        global::ProtoBuf.ProtoWriter.WriteInt32(4, (global::ProtoBuf.ProtoWriter) writer);
                        break;
                    case global::VelnoLin.Tools.Order.ScanMode.PendingAndMempool:
                        global::ProtoBuf.ProtoWriter.WriteInt32(5, (global::ProtoBuf.ProtoWriter) writer);
                        break;
                    case global::VelnoLin.Tools.Order.ScanMode.MempoolOnly:
                        global::ProtoBuf.ProtoWriter.WriteInt32(6, (global::ProtoBuf.ProtoWriter) writer);
                        break;
                    // A mode value outside the six mapped members throws partway through the
                    // write. Fields 1 and 2, and any earlier list entries, have already been
                    // written by then.
                    default:
                        global::ProtoBuf.ProtoWriter.ThrowEnumException((global::ProtoBuf.ProtoWriter) writer, (object) _item);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the scan-mode variant. It uses the same layout and rules as the execution-mode
        /// reader, but the valid values for field 3 are 1 to 6.
        /// </summary>
        private static global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.ScanMode>> Read(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.ScanMode>> surrogate, object reader)
        {
            global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator _Operator = default;
            global::VelnoLin.Tools.Order.ScanMode _item = default;
            global::System.Int32 fieldNumber;
            while ((fieldNumber = ((global::ProtoBuf.ProtoReader) reader).ReadFieldHeader()) > 0)
            {
                global::System.String _Key;
                switch (fieldNumber)
                {
                    case 1:
                        if ((object) surrogate == null)
                        {
                            // No constructor runs here, so Value remains null until field 3
                            // appears.
                            surrogate = ((global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.ScanMode>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.ScanMode>>)));
                            global::ProtoBuf.ProtoReader.NoteObject((object) surrogate, (global::ProtoBuf.ProtoReader) reader);
                        }
                        _Key = ((global::ProtoBuf.ProtoReader) reader).ReadString();
                        if (_Key != null)
                            surrogate.Key = _Key;
                        continue;
                    case 2:
                        if ((object) surrogate == null)
                        {
                            surrogate = ((global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.ScanMode>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.ScanMode>>)));
                            global::ProtoBuf.ProtoReader.NoteObject((object) surrogate, (global::ProtoBuf.ProtoReader) reader);
                        }
                        // The operator numbers must match the writer's table: 1 is HasSubset and
                        // 10 is LessThanOrEquals.
                        global::System.Int32 _operatorValue = ((global::ProtoBuf.ProtoReader) reader).ReadInt32();
                        switch (_operatorValue)
                        {
                            case 1:
                                _Operator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.HasSubset;
                                break;
                            case 2:
                                _Operator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Any;
                                break;
                            case 3:
                                _Operator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals;
                                break;
                            case 4:
                                _Operator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith;
                                break;
                            case 5:
                                _Operator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith;
                                break;
                            case 6:
                                _Operator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains;
                                break;
                            case 7:
                                _Operator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan;
                                break;
                            case 8:
                                _Operator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEquals;
                                break;
                            case 9:
                                _Operator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan;
                                break;
                            case 10:
                                _Operator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEquals;
                                break;
                            default:
                                ((global::ProtoBuf.ProtoReader) reader).ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), _operatorValue);
                                break;
                        }
                        surrogate.Operator = _Operator;
                        continue;
                    case 3:
                        if ((object) surrogate == null)
                        {
                            surrogate = ((global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.ScanMode>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.ScanMode>>)));
                            global::ProtoBuf.ProtoReader.NoteObject((object) surrogate, (global::ProtoBuf.ProtoReader) reader);
                        }
                        // Reuses and appends to any list that already exists on the surrogate.
                        global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.ScanMode> _Value = surrogate.Value;
                        global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.ScanMode> _original = _Value;
                        if (_Value == null)
                            _Value = new global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.ScanMode>();
                        int field;
                        int _itemValue;
                        // Accepts both the packed form, as one length-delimited block, and the
                        // unpacked form, as repeated varint headers. The writer in this file emits
                        // only the unpacked form.
                        if (((global::ProtoBuf.ProtoReader) reader).WireType != ProtoBuf.WireType.String)
                        {
                            field = ((global::ProtoBuf.ProtoReader) reader).FieldNumber;
                            do
                            {
                                _itemValue = ((global::ProtoBuf.ProtoReader) reader).ReadInt32();
                                // These cases must mirror the writer's mapping from 1 to 6. A
                                // value of 0 or 7 or higher throws.
                                switch (_itemValue)
                                {
                                    case 1:
                                        _item = global::VelnoLin.Tools.Order.ScanMode.ConfirmedOnly;
                                        break;
                                    case 2:
                                        _item = global::VelnoLin.Tools.Order.ScanMode.ConfirmedAndPending;
                                        break;
                                    case 3:
                                        _item = global::VelnoLin.Tools.Order.ScanMode.ConfirmedAndPendingAndMempool;
                                        break;
                                    case 4:
                                        _item = global::VelnoLin.Tools.Order.ScanMode.PendingOnly;
                                        break;
                                    case 5:
                                        _item = global::VelnoLin.Tools.Order.ScanMode.PendingAndMempool;
                                        break;
                                    case 6:
                                        _item = global::VelnoLin.Tools.Order.ScanMode.MempoolOnly;
                                        break;
                                    default:
                                        ((global::ProtoBuf.ProtoReader) reader).ThrowEnumException(typeof(global::VelnoLin.Tools.Order.ScanMode), _itemValue);
                                        break;
                                }
                                _Value.Add(_item);
                            }
                            while (((global::ProtoBuf.ProtoReader) reader).TryReadFieldHeader(field));
                        }
                        else
                        {
                            global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem((global::ProtoBuf.ProtoReader) reader);
                            while (global::ProtoBuf.ProtoReader.HasSubValue(ProtoBuf.WireType.Variant, (global::ProtoBuf.ProtoReader) reader))
                            {
                                _itemValue = ((global::ProtoBuf.ProtoReader) reader).ReadInt32();
                                switch (_itemValue)
                                {
                                    case 1:
                                        _item = global::VelnoLin.Tools.Order.ScanMode.ConfirmedOnly;
                                        break;
                                    case 2:
                                        _item = global::VelnoLin.Tools.Order.ScanMode.ConfirmedAndPending;
                                        break;
                                    case 3:
                                        _item = global::VelnoLin.Tools.Order.ScanMode.ConfirmedAndPendingAndMempool;
                                        break;
                                    case 4:
                                        _item = global::VelnoLin.Tools.Order.ScanMode.PendingOnly;
                                        break;
                                    case 5:
                                        _item = global::VelnoLin.Tools.Order.ScanMode.PendingAndMempool;
                                        break;
                                    case 6:
                                        _item = global::VelnoLin.Tools.Order.ScanMode.MempoolOnly;
                                        break;
                                    default:
                                        ((global::ProtoBuf.ProtoReader) reader).ThrowEnumException(typeof(global::VelnoLin.Tools.Order.ScanMode), _itemValue);
                                        break;
                                }
                                _Value.Add(_item);
                            }
                            global::ProtoBuf.ProtoReader.EndSubItem(token, (global::ProtoBuf.ProtoReader) reader);
                        }
                        // The list is assigned back only when it was newly created.
                        _original = (object) _original == (object) _Value ? null : _Value;
                        if (_original != null)
                            surrogate.Value = _original;
                        continue;
                    default:
                        if ((object) surrogate == null)
                        {
                            surrogate = ((global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.ScanMode>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.ScanMode>>)));
                            global::ProtoBuf.ProtoReader.NoteObject((object) surrogate, (global::ProtoBuf.ProtoReader) reader);
                        }
                        ((global::ProtoBuf.ProtoReader) reader).SkipField();
                        continue;
                }
            }
            // Always returns an instance, even when the input contained no fields.
            if ((object) surrogate == null)
            {
                surrogate = ((global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.ScanMode>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.ScanMode>>)));
                global::ProtoBuf.ProtoReader.NoteObject((object) surrogate, (global::ProtoBuf.ProtoReader) reader);
            }
            return surrogate;
        }
    }
}
