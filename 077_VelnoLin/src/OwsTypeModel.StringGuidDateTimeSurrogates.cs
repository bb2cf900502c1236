using System;
using ProtoBuf;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : TypeModel
{
    static void Write(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<string> o, object @as)
    {
        // Only the exact closed generic type is accepted; a derived type would carry members this
        // routine never writes, so it is rejected rather than silently truncated.
        if (((object)o).GetType() != typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<string>)) TypeModel.ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<string>), ((object)o).GetType());
        string tmpKey = o.Key;
        // A null key writes no field 1 at all, so on reading the key is left untouched instead of
        // being set to null or to an empty string.
        if (tmpKey != null)
        {
            ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, (ProtoWriter)@as);
            ProtoWriter.WriteString(tmpKey, (ProtoWriter)@as);
        }
        global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator tmpOperator = o.Operator;
        // The operator is always written, even when it equals the enum default, because the reader
        // rejects any number outside 1 to 10 and an absent field would not round-trip as a chosen
        // operator.
        ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, (ProtoWriter)@as);
        // Enum members are mapped one by one to fixed wire numbers 1 to 10 rather than cast, so
        // reordering or renumbering the enum does not change the message format; a new member must
        // get a new case here and in every Read, or writing it throws.
        switch (tmpOperator)
        {
            default:
                // Any operator value without a case, including an undefined cast integer, stops
                // the write with an exception after the field header for 2 is already on the
                // writer, so the output must not be used after this throws.
                ProtoWriter.ThrowEnumException((ProtoWriter)@as, tmpOperator);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals:
                ProtoWriter.WriteInt32(1, (ProtoWriter)@as);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEquals:
                ProtoWriter.WriteInt32(2, (ProtoWriter)@as);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In:
                ProtoWriter.WriteInt32(3, (ProtoWriter)@as);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn:
                ProtoWriter.WriteInt32(4, (ProtoWriter)@as);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan:
                ProtoWriter.WriteInt32(5, (ProtoWriter)@as);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEquals:
                ProtoWriter.WriteInt32(6, (ProtoWriter)@as);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan:
                ProtoWriter.WriteInt32(7, (ProtoWriter)@as);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEquals:
                ProtoWriter.WriteInt32(8, (ProtoWriter)@as);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Between:
                ProtoWriter.WriteInt32(9, (ProtoWriter)@as);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotBetween:
                ProtoWriter.WriteInt32(10, (ProtoWriter)@as);
                break;
        }
        string tmpValue = o.Value;
        // As with the key, a null text value simply omits field 3.
        if (tmpValue != null)
        {
            ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, (ProtoWriter)@as);
            ProtoWriter.WriteString(tmpValue, (ProtoWriter)@as);
        }
    }

    /// <summary>
    /// Reads fields in whatever order they arrive until the end of the message; a later occurrence
    /// of the same field number overwrites the earlier one, which matches the protocol buffer rule
    /// that the last value wins.
    /// </summary>
    static global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<string> Read(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<string> o, object @as)
    {
        // The operator stays at the enum default unless field 2 arrives, so a message without
        // field 2 still assigns nothing here; a surrogate created because another field arrived
        // keeps whatever its uninitialized memory gives, which is the zero value, not a value from
        // the 1 to 10 wire set.
        global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator tmpOperator = default(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);
        int fieldNumber;
        while ((fieldNumber = ((ProtoReader)@as).ReadFieldHeader()) > 0)
            switch (fieldNumber)
            {
                case 1:
                    // The object is created lazily and without running a constructor, and
                    // registered with the reader at once so that reference tracking sees it before
                    // any of its fields are filled.
                    if (o == null) global::ProtoBuf.ProtoReader.NoteObject(o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<string>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<string>)), (ProtoReader)@as);
                    string tmpKey = ((ProtoReader)@as).ReadString();
                    // A null read leaves the existing key in place; an empty string is assigned as
                    // it is.
                    if (tmpKey != null) o.@Key = tmpKey;
                    break;
                case 2:
                    if (o == null) global::ProtoBuf.ProtoReader.NoteObject(o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<string>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<string>)), (ProtoReader)@as);
                    // Wire numbers are translated back through the same fixed table the writer
                    // uses; 0, negatives and anything above 10 are rejected rather than stored as
                    // an undefined enum value.
                    int tmpOperatorValue = ((ProtoReader)@as).ReadInt32();
                    switch (tmpOperatorValue)
                    {
                        default:
                            ((ProtoReader)@as).ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), tmpOperatorValue);
                            break;
                        case 1:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals;
                            break;
                        case 2:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEquals;
                            break;
                        case 3:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In;
                            break;
                        case 4:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn;
                            break;
                        case 5:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan;
                            break;
                        case 6:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEquals;
                            break;
                        case 7:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan;
                            break;
                        case 8:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEquals;
                            break;
                        case 9:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Between;
                            break;
                        case 10:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotBetween;
                            break;
                    }
                    // Assigned only after the number has been checked, so an invalid operator
                    // never reaches the object.
                    o.@Operator = tmpOperator;
                    break;
                case 3:
                    if (o == null) global::ProtoBuf.ProtoReader.NoteObject(o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<string>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<string>)), (ProtoReader)@as);
                    string tmpValue = ((ProtoReader)@as).ReadString();
                    if (tmpValue != null) o.@Value = tmpValue;
                    break;
                // Unknown field numbers are skipped, so messages from a writer with extra fields
                // still load; the object is still created so the result is not null.
                default:
                    if (o == null) global::ProtoBuf.ProtoReader.NoteObject(o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<string>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<string>)), (ProtoReader)@as);
                    ((ProtoReader)@as).SkipField();
                    break;
            }
        // An empty message still yields a non-null surrogate with default members, never null.
        if (o == null) global::ProtoBuf.ProtoReader.NoteObject(o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<string>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<string>)), (ProtoReader)@as);
        return o;
    }

    #region Read/Write __Generic__QueryElementSurrogate_Guid__
    /// <summary>
    /// Same layout as the text form: key in field 1, operator in field 2, value in field 3.
    /// </summary>
    static void Write(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<Guid> o, object @as)
    {
        if (((object)o).GetType() != typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<Guid>)) TypeModel.ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<Guid>), ((object)o).GetType());
        string tmpKey = o.Key;
        if (tmpKey != null)
        {
            ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, (ProtoWriter)@as);
            ProtoWriter.WriteString(tmpKey, (ProtoWriter)@as);
        }
        global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator tmpOperator = o.Operator;
        ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, (ProtoWriter)@as);
        switch (tmpOperator)
        {
            default:
                ProtoWriter.ThrowEnumException((ProtoWriter)@as, tmpOperator);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals:
                ProtoWriter.WriteInt32(1, (ProtoWriter)@as);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEquals:
                ProtoWriter.WriteInt32(2, (ProtoWriter)@as);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In:
                ProtoWriter.WriteInt32(3, (ProtoWriter)@as);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn:
                ProtoWriter.WriteInt32(4, (ProtoWriter)@as);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan:
                ProtoWriter.WriteInt32(5, (ProtoWriter)@as);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEquals:
                ProtoWriter.WriteInt32(6, (ProtoWriter)@as);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan:
                ProtoWriter.WriteInt32(7, (ProtoWriter)@as);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEquals:
                ProtoWriter.WriteInt32(8, (ProtoWriter)@as);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Between:
                ProtoWriter.WriteInt32(9, (ProtoWriter)@as);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotBetween:
                ProtoWriter.WriteInt32(10, (ProtoWriter)@as);
                break;
        }
        Guid tmpValue = o.Value;
        // Unlike text, a Guid is a value type and cannot be null, so field 3 is always written,
        // including for an all-zero Guid.
        ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, (ProtoWriter)@as);
        // The Guid goes out as a length-delimited nested message produced by the library helper,
        // which is why the header uses the string wire type.
        global::ProtoBuf.BclHelpers.WriteGuid(tmpValue, (ProtoWriter)@as);
    }

    static global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<Guid> Read(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<Guid> o, object @as)
    {
        global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator tmpOperator = default(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);
        int fieldNumber;
        while ((fieldNumber = ((ProtoReader)@as).ReadFieldHeader()) > 0)
            switch (fieldNumber)
            {
                case 1:
                    if (o == null) global::ProtoBuf.ProtoReader.NoteObject(o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<Guid>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<Guid>)), (ProtoReader)@as);
                    string tmpKey = ((ProtoReader)@as).ReadString();
                    if (tmpKey != null) o.@Key = tmpKey;
                    break;
                case 2:
                    if (o == null) global::ProtoBuf.ProtoReader.NoteObject(o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<Guid>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<Guid>)), (ProtoReader)@as);
                    int tmpOperatorValue = ((ProtoReader)@as).ReadInt32();
                    switch (tmpOperatorValue)
                    {
                        default:
                            ((ProtoReader)@as).ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), tmpOperatorValue);
                            break;
                        case 1:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals;
                            break;
                        case 2:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEquals;
                            break;
                        case 3:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In;
                            break;
                        case 4:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn;
                            break;
                        case 5:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan;
                            break;
                        case 6:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEquals;
                            break;
                        case 7:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan;
                            break;
                        case 8:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEquals;
                            break;
                        case 9:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Between;
                            break;
                        case 10:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotBetween;
                            break;
                    }
                    o.@Operator = tmpOperator;
                    break;
                case 3:
                    if (o == null) global::ProtoBuf.ProtoReader.NoteObject(o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<Guid>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<Guid>)), (ProtoReader)@as);
                    // The library helper reads the nested message written by WriteGuid; the result
                    // is assigned unconditionally because a value type has no null to skip.
                    Guid tmpValue = global::ProtoBuf.BclHelpers.ReadGuid((ProtoReader)@as);
                    o.@Value = tmpValue;
                    break;
                default:
                    if (o == null) global::ProtoBuf.ProtoReader.NoteObject(o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<Guid>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<Guid>)), (ProtoReader)@as);
                    ((ProtoReader)@as).SkipField();
                    break;
            }
        if (o == null) global::ProtoBuf.ProtoReader.NoteObject(o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<Guid>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<Guid>)), (ProtoReader)@as);
        return o;
    }
    #endregion
    

    #region Read/Write __Generic__QueryElementSurrogate_DateTime__
    /// <summary>
    /// Same layout as the other forms; only the encoding of field 3 differs.
    /// </summary>
    static void Write(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<DateTime> o, object @as)
    {
        if (((object)o).GetType() != typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<DateTime>)) TypeModel.ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<DateTime>), ((object)o).GetType());
        string tmpKey = o.Key;
        if (tmpKey != null)
        {
            ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, (ProtoWriter)@as);
            ProtoWriter.WriteString(tmpKey, (ProtoWriter)@as);
        }
        global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator tmpOperator = o.Operator;
        ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, (ProtoWriter)@as);
        switch (tmpOperator)
        {
            default:
                ProtoWriter.ThrowEnumException((ProtoWriter)@as, tmpOperator);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals:
                ProtoWriter.WriteInt32(1, (ProtoWriter)@as);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEquals:
                ProtoWriter.WriteInt32(2, (ProtoWriter)@as);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In:
                ProtoWriter.WriteInt32(3, (ProtoWriter)@as);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn:
                ProtoWriter.WriteInt32(4, (ProtoWriter)@as);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan:
                ProtoWriter.WriteInt32(5, (ProtoWriter)@as);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEquals:
                ProtoWriter.WriteInt32(6, (ProtoWriter)@as);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan:
                ProtoWriter.WriteInt32(7, (ProtoWriter)@as);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEquals:
                ProtoWriter.WriteInt32(8, (ProtoWriter)@as);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Between:
                ProtoWriter.WriteInt32(9, (ProtoWriter)@as);
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotBetween:
                ProtoWriter.WriteInt32(10, (ProtoWriter)@as);
                break;
        }
        DateTime tmpValue = o.Value;
        // A DateTime is always written, even the default value, since it cannot be null; the
        // library encodes it as a nested message, hence the string wire type.
        ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, (ProtoWriter)@as);
        global::ProtoBuf.BclHelpers.WriteDateTime(tmpValue, (ProtoWriter)@as);
    }

    static global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<DateTime> Read(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<DateTime> o, object @as)
    {
        global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator tmpOperator = default(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);
        int fieldNumber;
        while ((fieldNumber = ((ProtoReader)@as).ReadFieldHeader()) > 0)
            switch (fieldNumber)
            {
                case 1:
                    if (o == null) global::ProtoBuf.ProtoReader.NoteObject(o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<DateTime>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<DateTime>)), (ProtoReader)@as);
                    string tmpKey = ((ProtoReader)@as).ReadString();
                    if (tmpKey != null) o.@Key = tmpKey;
                    break;
                case 2:
                    if (o == null) global::ProtoBuf.ProtoReader.NoteObject(o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<DateTime>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<DateTime>)), (ProtoReader)@as);
                    int tmpOperatorValue = ((ProtoReader)@as).ReadInt32();
                    switch (tmpOperatorValue)
                    {
                        default:
                            ((ProtoReader)@as).ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), tmpOperatorValue);
                            break;
                        case 1:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals;
                            break;
                        case 2:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEquals;
                            break;
                        case 3:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In;
                            break;
                        case 4:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn;
                            break;
                        case 5:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan;
                            break;
                        case 6:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEquals;
                            break;
                        case 7:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan;
                            break;
                        case 8:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEquals;
                            break;
                        case 9:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Between;
                            break;
                        case 10:
                            tmpOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotBetween;
                            break;
                    }
                    o.@Operator = tmpOperator;
                    break;
                case 3:
                    if (o == null) global::ProtoBuf.ProtoReader.NoteObject(o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<DateTime>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<DateTime>)), (ProtoReader)@as);
                    // Decoded by the matching library helper, so any change to how WriteDateTime
                    // is called must be mirrored here or stored dates will not round-trip.
                    DateTime tmpValue = global::ProtoBuf.BclHelpers.ReadDateTime((ProtoReader)@as);
                    o.@Value = tmpValue;
                    break;
                default:
                    if (o == null) global::ProtoBuf.ProtoReader.NoteObject(o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<DateTime>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<DateTime>)), (ProtoReader)@as);
                    ((ProtoReader)@as).SkipField();
                    break;
            }
        // As in the other readers, a message with no fields still produces an object rather than
        // null.
        if (o == null) global::ProtoBuf.ProtoReader.NoteObject(o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<DateTime>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<DateTime>)), (ProtoReader)@as);
        return o;
    }
    #endregion
    
}
