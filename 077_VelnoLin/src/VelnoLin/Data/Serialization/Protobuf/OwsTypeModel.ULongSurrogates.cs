using VelnoLin.Data.Dto.Protobuf.Contracts;
using VelnoLin.Tools.Extensions.Query.Contracts;
using ProtoBuf;
using ProtoBuf.Meta;
using System;


namespace VelnoLin.Data.Serialization.Protobuf;


/// <summary>
/// The custom Type model for: OwsTypeModel
/// </summary>
public sealed partial class OwsTypeModel : TypeModel
{
    /// <summary>
    /// Writes one QueryElementSurrogate&lt;uint?&gt; as field 1 (Key, string), field 2 (operator,
    /// varint) and field 3 (Value, varint), in that order.
    /// </summary>
    private static void Write(QueryElementSurrogate<uint?> o, object writer)
    {
        // Only the exact closed generic type is accepted; a derived instance would lose its extra
        // state on this layout, so it is rejected up front.
        if (o.GetType() != typeof(QueryElementSurrogate<uint?>)) ThrowUnexpectedSubtype(typeof(QueryElementSurrogate<uint?>), o.GetType());
        // A null Key is left out of the stream entirely, so the reader leaves Key unset rather
        // than assigning null.
        if (o.Key != null)
        {
            ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, (ProtoWriter)writer);
            ProtoWriter.WriteString(o.Key, (ProtoWriter)writer);
        }
        // The operator header is written unconditionally, so field 2 is always present, even when
        // the operator is a default or unmapped value; in that case the default branch throws
        // after the header has already gone out.
        ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, (ProtoWriter)writer);
        // The wire numbers 1 to 10 are fixed by this switch and by the matching switch in Read,
        // not by the enum's underlying values, so reordering or renumbering QueryOperator does not
        // change the format, but editing one switch without the other breaks round-tripping.
        switch (o.Operator)
        {
            case QueryOperator.Equal:
                ProtoWriter.WriteInt32(1, (ProtoWriter)writer);
                break;
            case QueryOperator.EqualOrGreater:
                ProtoWriter.WriteInt32(2, (ProtoWriter)writer);
                break;
            case QueryOperator.EqualOrLess:
                ProtoWriter.WriteInt32(3, (ProtoWriter)writer);
                break;
            case QueryOperator.NotEqual:
                ProtoWriter.WriteInt32(4, (ProtoWriter)writer);
                break;
            case QueryOperator.Greater:
                ProtoWriter.WriteInt32(5, (ProtoWriter)writer);
                break;
            case QueryOperator.Less:
                ProtoWriter.WriteInt32(6, (ProtoWriter)writer);
                break;
            case QueryOperator.Like:
                ProtoWriter.WriteInt32(7, (ProtoWriter)writer);
                break;
            case QueryOperator.HasAny:
                ProtoWriter.WriteInt32(8, (ProtoWriter)writer);
                break;
            case QueryOperator.HasAll:
                ProtoWriter.WriteInt32(9, (ProtoWriter)writer);
                break;
            case QueryOperator.Exists:
                ProtoWriter.WriteInt32(10, (ProtoWriter)writer);
                break;
            // Any operator not listed, including an undefined cast value, aborts the write with an
            // enum exception rather than sending an unknown number.
            default:
                ProtoWriter.ThrowEnumException((ProtoWriter)writer, o.Operator);
                break;
        }
        // Field 3 is written only when Value has a value, so a null Value and a missing field read
        // back the same way as null.
        if (o.Value.HasValue)
        {
            var tmp = o.Value.GetValueOrDefault();
            ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, (ProtoWriter)writer);
            ProtoWriter.WriteUInt32(tmp, (ProtoWriter)writer);
        }
    }

    /// <summary>
    /// Reads fields until the header reader returns zero at the end of the message; fields may
    /// arrive in any order and a repeated field overwrites the earlier one.
    /// </summary>
    private static QueryElementSurrogate<uint?> Read(QueryElementSurrogate<uint?> o, object reader)
    {
        int num;
        while ((num = ((ProtoReader)reader).ReadFieldHeader()) > 0)
        {
            switch (num)
            {
                case 1:
                    // The instance is created lazily on the first field, without running a
                    // constructor, and registered with the reader before its fields are filled in;
                    // each case repeats this because any field may come first.
                    if (o == null)
                    {
                        o = (QueryElementSurrogate<uint?>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<uint?>));
                        ProtoReader.NoteObject(o, (ProtoReader)reader);
                    }
                    var key = ((ProtoReader)reader).ReadString();
                    if (key != null) o.Key = key;
                    break;
                case 2:
                    if (o == null)
                    {
                        o = (QueryElementSurrogate<uint?>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<uint?>));
                        ProtoReader.NoteObject(o, (ProtoReader)reader);
                    }
                    // This default is only a placeholder; every raw value outside 1 to 10 throws
                    // before it is assigned.
                    var op2 = default(QueryOperator);
                    var raw = ((ProtoReader)reader).ReadInt32();
                    switch (raw)
                    {
                        case 1: op2 = QueryOperator.Equal; break;
                        case 2: op2 = QueryOperator.EqualOrGreater; break;
                        case 3: op2 = QueryOperator.EqualOrLess; break;
                        case 4: op2 = QueryOperator.NotEqual; break;
                        case 5: op2 = QueryOperator.Greater; break;
                        case 6: op2 = QueryOperator.Less; break;
                        case 7: op2 = QueryOperator.Like; break;
                        case 8: op2 = QueryOperator.HasAny; break;
                        case 9: op2 = QueryOperator.HasAll; break;
                        case 10: op2 = QueryOperator.Exists; break;
                        // An operator number this build does not know is rejected rather than
                        // skipped, so a newer sender adding operator 11 makes the whole element
                        // unreadable here.
                        default: ((ProtoReader)reader).ThrowEnumException(typeof(QueryOperator), raw); break;
                    }
                    o.Operator = op2;
                    break;
                case 3:
                    if (o == null)
                    {
                        o = (QueryElementSurrogate<uint?>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<uint?>));
                        ProtoReader.NoteObject(o, (ProtoReader)reader);
                    }
                    // A present field 3 always yields a non-null Value, including when the wire
                    // value is 0.
                    var val = new uint?(((ProtoReader)reader).ReadUInt32());
                    o.Value = val;
                    break;
                // Unknown field numbers are skipped, so fields added by a newer writer are
                // tolerated without failing the read.
                default:
                    if (o == null)
                    {
                        o = (QueryElementSurrogate<uint?>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<uint?>));
                        ProtoReader.NoteObject(o, (ProtoReader)reader);
                    }
                    ((ProtoReader)reader).SkipField();
                    break;
            }
        }

        // An empty message still produces an instance, with Key, Operator and Value left at their
        // uninitialized defaults.
        if (o == null)
        {
            o = (QueryElementSurrogate<uint?>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<uint?>));
            ProtoReader.NoteObject(o, (ProtoReader)reader);
        }
        return o;
    }
    /// <summary>
    /// Writes one QueryElementSurrogate&lt;ulong&gt; with the same field layout as the other
    /// overloads, except that field 3 is always written because a non-nullable ulong has no
    /// "absent" state, so a Value of 0 is still sent.
    /// </summary>
    private static void Write(QueryElementSurrogate<ulong> o, object writer)
    {
        if (o.GetType() != typeof(QueryElementSurrogate<ulong>)) ThrowUnexpectedSubtype(typeof(QueryElementSurrogate<ulong>), o.GetType());
        if (o.Key != null)
        {
            ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, (ProtoWriter)writer);
            ProtoWriter.WriteString(o.Key, (ProtoWriter)writer);
        }
        ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, (ProtoWriter)writer);
        switch (o.Operator)
        {
            case QueryOperator.Equal:
                ProtoWriter.WriteInt32(1, (ProtoWriter)writer);
                break;
            case QueryOperator.EqualOrGreater:
                ProtoWriter.WriteInt32(2, (ProtoWriter)writer);
                break;
            case QueryOperator.EqualOrLess:
                ProtoWriter.WriteInt32(3, (ProtoWriter)writer);
                break;
            case QueryOperator.NotEqual:
                ProtoWriter.WriteInt32(4, (ProtoWriter)writer);
                break;
            case QueryOperator.Greater:
                ProtoWriter.WriteInt32(5, (ProtoWriter)writer);
                break;
            case QueryOperator.Less:
                ProtoWriter.WriteInt32(6, (ProtoWriter)writer);
                break;
            case QueryOperator.Like:
                ProtoWriter.WriteInt32(7, (ProtoWriter)writer);
                break;
            case QueryOperator.HasAny:
                ProtoWriter.WriteInt32(8, (ProtoWriter)writer);
                break;
            case QueryOperator.HasAll:
                ProtoWriter.WriteInt32(9, (ProtoWriter)writer);
                break;
            case QueryOperator.Exists:
                ProtoWriter.WriteInt32(10, (ProtoWriter)writer);
                break;
            default:
                ProtoWriter.ThrowEnumException((ProtoWriter)writer, o.Operator);
                break;
        }
        // Unlike the nullable overloads, nothing here distinguishes zero from unset; a reader that
        // sees no field 3 leaves Value at its default of 0, so both shapes read back the same.
        var tmp = o.Value;
        ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, (ProtoWriter)writer);
        ProtoWriter.WriteUInt64(tmp, (ProtoWriter)writer);
    }

    /// <summary>
    /// Reads a QueryElementSurrogate&lt;ulong&gt;; the field handling matches the uint? overload
    /// except that Value is a plain ulong.
    /// </summary>
    private static QueryElementSurrogate<ulong> Read(QueryElementSurrogate<ulong> o, object reader)
    {
        int num;
        while ((num = ((ProtoReader)reader).ReadFieldHeader()) > 0)
        {
            switch (num)
            {
                case 1:
                    if (o == null)
                    {
                        o = (QueryElementSurrogate<ulong>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<ulong>));
                        ProtoReader.NoteObject(o, (ProtoReader)reader);
                    }
                    var key = ((ProtoReader)reader).ReadString();
                    if (key != null) o.Key = key;
                    break;
                case 2:
                    if (o == null)
                    {
                        o = (QueryElementSurrogate<ulong>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<ulong>));
                        ProtoReader.NoteObject(o, (ProtoReader)reader);
                    }
                    var op2 = default(QueryOperator);
                    var raw = ((ProtoReader)reader).ReadInt32();
                    switch (raw)
                    {
                        case 1: op2 = QueryOperator.Equal; break;
                        case 2: op2 = QueryOperator.EqualOrGreater; break;
                        case 3: op2 = QueryOperator.EqualOrLess; break;
                        case 4: op2 = QueryOperator.NotEqual; break;
                        case 5: op2 = QueryOperator.Greater; break;
                        case 6: op2 = QueryOperator.Less; break;
                        case 7: op2 = QueryOperator.Like; break;
                        case 8: op2 = QueryOperator.HasAny; break;
                        case 9: op2 = QueryOperator.HasAll; break;
                        case 10: op2 = QueryOperator.Exists; break;
                        default: ((ProtoReader)reader).ThrowEnumException(typeof(QueryOperator), raw); break;
                    }
                    o.Operator = op2;
                    break;
                case 3:
                    if (o == null)
                    {
                        o = (QueryElementSurrogate<ulong>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<ulong>));
                        ProtoReader.NoteObject(o, (ProtoReader)reader);
                    }
                    var val = ((ProtoReader)reader).ReadUInt64();
                    o.Value = val;
                    break;
                default:
                    if (o == null)
                    {
                        o = (QueryElementSurrogate<ulong>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<ulong>));
                        ProtoReader.NoteObject(o, (ProtoReader)reader);
                    }
                    ((ProtoReader)reader).SkipField();
                    break;
            }
        }

        if (o == null)
        {
            o = (QueryElementSurrogate<ulong>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<ulong>));
            ProtoReader.NoteObject(o, (ProtoReader)reader);
        }
        return o;
    }
    /// <summary>
    /// Writes a QueryElementSurrogate&lt;ulong?&gt;; this matches the uint? overload with a 64-bit
    /// Value, so field 3 is left out when Value is null.
    /// </summary>
    private static void Write(QueryElementSurrogate<ulong?> o, object writer)
    {
        if (o.GetType() != typeof(QueryElementSurrogate<ulong?>)) ThrowUnexpectedSubtype(typeof(QueryElementSurrogate<ulong?>), o.GetType());
        if (o.Key != null)
        {
            ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, (ProtoWriter)writer);
            ProtoWriter.WriteString(o.Key, (ProtoWriter)writer);
        }
        ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, (ProtoWriter)writer);
        switch (o.Operator)
        {
            case QueryOperator.Equal:
                ProtoWriter.WriteInt32(1, (ProtoWriter)writer);
                break;
            case QueryOperator.EqualOrGreater:
                ProtoWriter.WriteInt32(2, (ProtoWriter)writer);
                break;
            case QueryOperator.EqualOrLess:
                ProtoWriter.WriteInt32(3, (ProtoWriter)writer);
                break;
            case QueryOperator.NotEqual:
                ProtoWriter.WriteInt32(4, (ProtoWriter)writer);
                break;
            case QueryOperator.Greater:
                ProtoWriter.WriteInt32(5, (ProtoWriter)writer);
                break;
            case QueryOperator.Less:
                ProtoWriter.WriteInt32(6, (ProtoWriter)writer);
                break;
            case QueryOperator.Like:
                ProtoWriter.WriteInt32(7, (ProtoWriter)writer);
                break;
            case QueryOperator.HasAny:
                ProtoWriter.WriteInt32(8, (ProtoWriter)writer);
                break;
            case QueryOperator.HasAll:
                ProtoWriter.WriteInt32(9, (ProtoWriter)writer);
                break;
            case QueryOperator.Exists:
                ProtoWriter.WriteInt32(10, (ProtoWriter)writer);
                break;
            default:
                ProtoWriter.ThrowEnumException((ProtoWriter)writer, o.Operator);
                break;
        }
        if (o.Value.HasValue)
        {
            var tmp = o.Value.GetValueOrDefault();
            ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, (ProtoWriter)writer);
            ProtoWriter.WriteUInt64(tmp, (ProtoWriter)writer);
        }
    }

    /// <summary>
    /// Reads a QueryElementSurrogate&lt;ulong?&gt;; this matches the uint? overload with a 64-bit
    /// Value.
    /// </summary>
    private static QueryElementSurrogate<ulong?> Read(QueryElementSurrogate<ulong?> o, object reader)
    {
        int num;
        while ((num = ((ProtoReader)reader).ReadFieldHeader()) > 0)
        {
            switch (num)
            {
                case 1:
                    if (o == null)
                    {
                        o = (QueryElementSurrogate<ulong?>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<ulong?>));
                        ProtoReader.NoteObject(o, (ProtoReader)reader);
                    }
                    var key = ((ProtoReader)reader).ReadString();
                    if (key != null) o.Key = key;
                    break;
                case 2:
                    if (o == null)
                    {
                        o = (QueryElementSurrogate<ulong?>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<ulong?>));
                        ProtoReader.NoteObject(o, (ProtoReader)reader);
                    }
                    var op2 = default(QueryOperator);
                    var raw = ((ProtoReader)reader).ReadInt32();
                    switch (raw)
                    {
                        case 1: op2 = QueryOperator.Equal; break;
                        case 2: op2 = QueryOperator.EqualOrGreater; break;
                        case 3: op2 = QueryOperator.EqualOrLess; break;
                        case 4: op2 = QueryOperator.NotEqual; break;
                        case 5: op2 = QueryOperator.Greater; break;
                        case 6: op2 = QueryOperator.Less; break;
                        case 7: op2 = QueryOperator.Like; break;
                        case 8: op2 = QueryOperator.HasAny; break;
                        case 9: op2 = QueryOperator.HasAll; break;
                        case 10: op2 = QueryOperator.Exists; break;
                        default: ((ProtoReader)reader).ThrowEnumException(typeof(QueryOperator), raw); break;
                    }
                    o.Operator = op2;
                    break;
                case 3:
                    if (o == null)
                    {
                        o = (QueryElementSurrogate<ulong?>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<ulong?>));
                        ProtoReader.NoteObject(o, (ProtoReader)reader);
                    }
                    // A present field 3 always gives a non-null Value, so a null Value is
                    // represented only by the field being absent.
                    var val = new ulong?(((ProtoReader)reader).ReadUInt64());
                    o.Value = val;
                    break;
                default:
                    if (o == null)
                    {
                        o = (QueryElementSurrogate<ulong?>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<ulong?>));
                        ProtoReader.NoteObject(o, (ProtoReader)reader);
                    }
                    ((ProtoReader)reader).SkipField();
                    break;
            }
        }

        if (o == null)
        {
            o = (QueryElementSurrogate<ulong?>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<ulong?>));
            ProtoReader.NoteObject(o, (ProtoReader)reader);
        }
        return o;
    }
}
