using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;
using VelnoLin.Data.Dto.Protobuf.Contracts;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Order;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : TypeModel {
    /// <summary>
    /// Writes one filter entry whose value is a nullable date. The key and value are omitted when
    /// null, but the operator is always written. Wire numbers 1–3 must match the reader below and
    /// any data already stored.
    /// </summary>
    private static void Write(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.DateTime?> typed, object state) {
        ProtoWriter writer = (ProtoWriter)state;
        // Only the exact closed generic type is accepted. Any derived instance throws instead of
        // being written without its extra members.
        if (typed.GetType() != typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.DateTime?>)) TypeModel.ThrowUnexpectedSubtype(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.DateTime?>), typed.GetType());

        // Key
        {
            string value = typed.Key;
            // A null key writes no field 1 at all, so the reader leaves Key untouched rather than
            // setting it to null or an empty string.
            if (value != null) {
               ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
               ProtoBuf.ProtoWriter.WriteString(value, writer);
            }
        }

        // Operator
        {
            // The operator header is written with no null or default check, so every entry carries
            // field 2, even for the operator's default value.
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
            VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator value = typed.Operator;

            VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryoperator = value;
            // Operators map to fixed wire numbers 1–10, independent of the enum's own numeric
            // values. Reordering or renumbering the enum members does not change the wire format.
            // Changing these numbers breaks data that has already been written. Zero is never
            // produced.
            if (queryoperator == VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains) ProtoBuf.ProtoWriter.WriteInt32(1, writer);
            else if (queryoperator == VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith) ProtoBuf.ProtoWriter.WriteInt32(2, writer);
            else if (queryoperator == VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith) ProtoBuf.ProtoWriter.WriteInt32(3, writer);
            else if (queryoperator == VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals) ProtoBuf.ProtoWriter.WriteInt32(4, writer);
            else if (queryoperator == VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEquals) ProtoBuf.ProtoWriter.WriteInt32(5, writer);
            else if (queryoperator == VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual) ProtoBuf.ProtoWriter.WriteInt32(6, writer);
            else if (queryoperator == VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual) ProtoBuf.ProtoWriter.WriteInt32(7, writer);
            else if (queryoperator == VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan) ProtoBuf.ProtoWriter.WriteInt32(8, writer);
            else if (queryoperator == VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan) ProtoBuf.ProtoWriter.WriteInt32(9, writer);
            else if (queryoperator == VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsNull) ProtoBuf.ProtoWriter.WriteInt32(10, writer);
            else ProtoBuf.ProtoWriter.ThrowEnumException(writer, value);
        }

        // Value
        {
            System.DateTime? value = typed.Value;
            // A null date writes nothing. On read, an absent field 3 leaves Value null.
            if (value != null) {
               // Field 3 is written as a length-delimited sub-message because protobuf-net's BCL
               // DateTime encoding is a nested message, not a varint. The reader must pair this
               // with BclHelpers.ReadDateTime.
               ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, writer);
               ProtoBuf.BclHelpers.WriteDateTime(value.GetValueOrDefault(), writer);
            }
        }
    }

    /// <summary>
    /// Reads a nullable-date filter entry. The result is never null: an empty message still yields
    /// a new instance with no fields set.
    /// </summary>
    private static VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.DateTime?> Read(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.DateTime?> typed, object state) {
        ProtoReader reader = (ProtoReader)state;
        int fieldNumber;
        // Reading continues until ReadFieldHeader returns 0 at the end of this message. If a field
        // repeats, the last occurrence wins.
        while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
            // The instance is created only once the first field arrives, so a non-null instance
            // passed in is filled in place.
            if (typed == null) {
                // GetUninitializedObject runs no constructor, so field initializers and
                // constructor defaults are not applied. Members stay at their zero values unless a
                // field sets them.
                typed = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.DateTime?>)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.DateTime?>));
                // Registers the new object with the reader before its fields are filled, as
                // protobuf-net's reference tracking requires.
                ProtoReader.NoteObject(typed, reader);
            }

            switch (fieldNumber) {
            case 1: {
                string key = reader.ReadString();
                if (key != null) typed.Key = key;
                break;
            }
            case 2: {
                // The accepted numbers are exactly 1–10, mirroring the writer. Any other number,
                // including 0, throws rather than producing an undefined operator.
                int num = reader.ReadInt32();

                if (num == 1) typed.Operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains;
                else if (num == 2) typed.Operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith;
                else if (num == 3) typed.Operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith;
                else if (num == 4) typed.Operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals;
                else if (num == 5) typed.Operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEquals;
                else if (num == 6) typed.Operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual;
                else if (num == 7) typed.Operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual;
                else if (num == 8) typed.Operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan;
                else if (num == 9) typed.Operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan;
                else if (num == 10) typed.Operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsNull;
                else reader.ThrowEnumException(typeof(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), num);
                break;
            }
            case 3:
                // A present field 3 always makes Value non-null.
                typed.Value = new System.DateTime?(BclHelpers.ReadDateTime(reader));
                break;
            default:
                // Unknown field numbers are skipped, so newer senders can add fields without
                // breaking this reader.
                reader.SkipField();
                break;
            }
        }

        // Covers a message with no fields at all, so callers never receive null.
        if (typed == null) {
            typed = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.DateTime?>)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.DateTime?>));
            ProtoReader.NoteObject(typed, reader);
        }
        return typed;
    }

    /// <summary>
    /// Writes a standalone order status as field 1. Statuses map to fixed wire numbers 1–5 that the
    /// reader below must match.
    /// </summary>
    private static void Write(VelnoLin.Tools.Order.OrderState typed, object state) {
        ProtoWriter writer = (ProtoWriter)state;
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);

        if (typed == VelnoLin.Tools.Order.OrderState.New) ProtoBuf.ProtoWriter.WriteInt32(1, writer);
        else if (typed == VelnoLin.Tools.Order.OrderState.Completed) ProtoBuf.ProtoWriter.WriteInt32(2, writer);
        else if (typed == VelnoLin.Tools.Order.OrderState.Canceled) ProtoBuf.ProtoWriter.WriteInt32(3, writer);
        else if (typed == VelnoLin.Tools.Order.OrderState.Failed) ProtoBuf.ProtoWriter.WriteInt32(4, writer);
        else if (typed == VelnoLin.Tools.Order.OrderState.Rejected) ProtoBuf.ProtoWriter.WriteInt32(5, writer);
        else ProtoBuf.ProtoWriter.ThrowEnumException(writer, typed);
    }

    /// <summary>
    /// Reads only the bare number. The field header has already been consumed by the caller. The
    /// incoming value is replaced, and 0 or anything outside 1–5 throws.
    /// </summary>
    private static VelnoLin.Tools.Order.OrderState Read(VelnoLin.Tools.Order.OrderState typed, object state) {
        ProtoReader reader = (ProtoReader)state;
        int num = reader.ReadInt32();

        if (num == 1) typed = VelnoLin.Tools.Order.OrderState.New;
        else if (num == 2) typed = VelnoLin.Tools.Order.OrderState.Completed;
        else if (num == 3) typed = VelnoLin.Tools.Order.OrderState.Canceled;
        else if (num == 4) typed = VelnoLin.Tools.Order.OrderState.Failed;
        else if (num == 5) typed = VelnoLin.Tools.Order.OrderState.Rejected;
        else reader.ThrowEnumException(typeof(VelnoLin.Tools.Order.OrderState), num);

        return typed;
    }

    /// <summary>
    /// Writes a filter entry whose value is an order status. The layout matches the date variant
    /// except field 3.
    /// </summary>
    private static void Write(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderState> typed, object state) {
        ProtoWriter writer = (ProtoWriter)state;
        // Only the exact closed generic type is accepted.
        if (typed.GetType() != typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderState>)) TypeModel.ThrowUnexpectedSubtype(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderState>), typed.GetType());

        // Key
        {
            string value = typed.Key;
            if (value != null) {
               ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
               ProtoBuf.ProtoWriter.WriteString(value, writer);
            }
        }

        // Operator
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
            VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator value = typed.Operator;

            VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryoperator = value;
            if (queryoperator == VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains) ProtoBuf.ProtoWriter.WriteInt32(1, writer);
            else if (queryoperator == VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith) ProtoBuf.ProtoWriter.WriteInt32(2, writer);
            else if (queryoperator == VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith) ProtoBuf.ProtoWriter.WriteInt32(3, writer);
            else if (queryoperator == VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals) ProtoBuf.ProtoWriter.WriteInt32(4, writer);
            else if (queryoperator == VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEquals) ProtoBuf.ProtoWriter.WriteInt32(5, writer);
            else if (queryoperator == VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual) ProtoBuf.ProtoWriter.WriteInt32(6, writer);
            else if (queryoperator == VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual) ProtoBuf.ProtoWriter.WriteInt32(7, writer);
            else if (queryoperator == VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan) ProtoBuf.ProtoWriter.WriteInt32(8, writer);
            else if (queryoperator == VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan) ProtoBuf.ProtoWriter.WriteInt32(9, writer);
            else if (queryoperator == VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsNull) ProtoBuf.ProtoWriter.WriteInt32(10, writer);
            else ProtoBuf.ProtoWriter.ThrowEnumException(writer, value);
        }

        // Value
        {
            // The status value is not nullable, so field 3 is always written, even when the status
            // is the enum's default.
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, writer);
            VelnoLin.Tools.Order.OrderState value = typed.Value;

            VelnoLin.Tools.Order.OrderState orderstate = value;
            // Uses the same 1–5 status numbers as the standalone status writer. Both places must
            // stay in step.
            if (orderstate == VelnoLin.Tools.Order.OrderState.New) ProtoBuf.ProtoWriter.WriteInt32(1, writer);
            else if (orderstate == VelnoLin.Tools.Order.OrderState.Completed) ProtoBuf.ProtoWriter.WriteInt32(2, writer);
            else if (orderstate == VelnoLin.Tools.Order.OrderState.Canceled) ProtoBuf.ProtoWriter.WriteInt32(3, writer);
            else if (orderstate == VelnoLin.Tools.Order.OrderState.Failed) ProtoBuf.ProtoWriter.WriteInt32(4, writer);
            else if (orderstate == VelnoLin.Tools.Order.OrderState.Rejected) ProtoBuf.ProtoWriter.WriteInt32(5, writer);
            else ProtoBuf.ProtoWriter.ThrowEnumException(writer, value);
        }
    }

    /// <summary>
    /// Reads an order-status filter entry. The result is never null, and unset members keep their
    /// zero values because no constructor runs.
    /// </summary>
    private static VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderState> Read(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderState> typed, object state) {
        ProtoReader reader = (ProtoReader)state;
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0) {
            if (typed == null) {
                typed = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderState>)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderState>));
                ProtoReader.NoteObject(typed, reader);
            }

            // The number is shared by the operator and status cases. Each case assigns it before
            // use.
            int num;
            switch (fieldNumber) {
            case 1: {
                string key = reader.ReadString();
                if (key != null) typed.Key = key;
                break;
            }
            case 2:
                num = reader.ReadInt32();

                if (num == 1) typed.Operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains;
                else if (num == 2) typed.Operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith;
                else if (num == 3) typed.Operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith;
                else if (num == 4) typed.Operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals;
                else if (num == 5) typed.Operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEquals;
                else if (num == 6) typed.Operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual;
                else if (num == 7) typed.Operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual;
                else if (num == 8) typed.Operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan;
                else if (num == 9) typed.Operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan;
                else if (num == 10) typed.Operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsNull;
                else reader.ThrowEnumException(typeof(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), num);
                break;
            case 3:
                // The status is read as a plain varint here, not through the standalone status
                // reader, so both mappings must be kept identical.
                num = reader.ReadInt32();

                if (num == 1) typed.Value = VelnoLin.Tools.Order.OrderState.New;
                else if (num == 2) typed.Value = VelnoLin.Tools.Order.OrderState.Completed;
                else if (num == 3) typed.Value = VelnoLin.Tools.Order.OrderState.Canceled;
                else if (num == 4) typed.Value = VelnoLin.Tools.Order.OrderState.Failed;
                else if (num == 5) typed.Value = VelnoLin.Tools.Order.OrderState.Rejected;
                else reader.ThrowEnumException(typeof(VelnoLin.Tools.Order.OrderState), num);
                break;
            default:
                // Unknown fields are skipped for forward compatibility.
                reader.SkipField();
                break;
            }
        }

        // Covers an empty message, so callers never receive null.
        if (typed == null) {
            typed = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderState>)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderState>));
            ProtoReader.NoteObject(typed, reader);
        }
        return typed;
    }

    /// <summary>
    /// Writes the execution mode as field 1 with fixed wire numbers. Single is 1 and AllOrNothing
    /// is 2. Any other value throws.
    /// </summary>
    private static void Write(VelnoLin.Tools.Order.OrderExecutionMode typed, object state) {
        ProtoWriter writer = (ProtoWriter)state;
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);

        if (typed == VelnoLin.Tools.Order.OrderExecutionMode.Single) ProtoBuf.ProtoWriter.WriteInt32(1, writer);
        else if (typed == VelnoLin.Tools.Order.OrderExecutionMode.AllOrNothing) ProtoBuf.ProtoWriter.WriteInt32(2, writer);
        else ProtoBuf.ProtoWriter.ThrowEnumException(writer, typed);
    }
}
