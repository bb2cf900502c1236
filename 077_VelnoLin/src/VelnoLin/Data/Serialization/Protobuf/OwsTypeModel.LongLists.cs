using System.Collections.Generic;
using VelnoLin.Data.Dto.Protobuf.Contracts;
using VelnoLin.Tools.Extensions.Query.Contracts;
using ProtoBuf;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf;

/// <summary>
/// Represents the specific OWS types requiring surrogate support.
/// </summary>
public sealed partial class OwsTypeModel : TypeModel
{
    /// <summary>
    /// Reads one element with 64-bit values. It fills the given surrogate, or creates one on the
    /// first field. Field 1 is the key, field 2 the operator and field 3 the values.
    /// </summary>
    private static QueryElementSurrogate<List<long>> Read(QueryElementSurrogate<List<long>> surrogate,
        ProtoReader reader)
    {
        // Holds the operator decoded from field 2. If field 2 never arrives, Operator is never
        // assigned and keeps its uninitialized default.
        QueryOperator queryOperator = default;

        int num;
        while ((num = reader.ReadFieldHeader()) > 0)
            switch (num)
            {
                case 1:
                    if (surrogate == null)
                    {
                        // No constructor or field initializer runs here. Key and Value start null
                        // and Operator starts at its default until a matching field is read.
                        var queryElementSurrogate = (QueryElementSurrogate<List<long>>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<long>>));
                        // Registers the new instance with the reader before any of its fields are
                        // filled.
                        ProtoReader.NoteObject(queryElementSurrogate, reader);
                        surrogate = queryElementSurrogate;
                    }

                    var text = reader.ReadString();
                    // Only a non-null string replaces Key. If field 1 repeats, the last key read
                    // wins.
                    if (text != null) surrogate.Key = text;

                    break;
                case 2:
                    if (surrogate == null)
                    {
                        var queryElementSurrogate3 = (QueryElementSurrogate<List<long>>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<long>>));
                        ProtoReader.NoteObject(queryElementSurrogate3, reader);
                        surrogate = queryElementSurrogate3;
                    }

                    // Wire numbers 1 to 10 are fixed by this switch and must match the Write
                    // mapping exactly. Reordering QueryOperator members does not change them, but
                    // renumbering a case here breaks data already written. Any other number
                    // throws.
                    var operatorValue = reader.ReadInt32();
                    switch (operatorValue)
                    {
                        case 1:
                            queryOperator = QueryOperator.EqualTo;
                            break;
                        case 2:
                            queryOperator = QueryOperator.NotEqualTo;
                            break;
                        case 3:
                            queryOperator = QueryOperator.GreaterThan;
                            break;
                        case 4:
                            queryOperator = QueryOperator.GreaterThanOrEqualTo;
                            break;
                        case 5:
                            queryOperator = QueryOperator.LessThan;
                            break;
                        case 6:
                            queryOperator = QueryOperator.LessThanOrEqualTo;
                            break;
                        case 7:
                            queryOperator = QueryOperator.Contains;
                            break;
                        case 8:
                            queryOperator = QueryOperator.StartsWith;
                            break;
                        case 9:
                            queryOperator = QueryOperator.EndsWith;
                            break;
                        case 10:
                            queryOperator = QueryOperator.Change;
                            break;
                        default:
                            reader.ThrowEnumException(typeof(QueryOperator), operatorValue);
                            break;
                    }

                    // If field 2 repeats, each occurrence overwrites the previous one, so the last
                    // operator read wins.
                    surrogate.Operator = queryOperator;
                    break;
                case 3:
                    if (surrogate == null)
                    {
                        var queryElementSurrogate2 = (QueryElementSurrogate<List<long>>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<long>>));
                        ProtoReader.NoteObject(queryElementSurrogate2, reader);
                        surrogate = queryElementSurrogate2;
                    }

                    var list = surrogate.Value;
                    var list2 = list;
                    if (list == null) list = new List<long>();

                    // Field 3 may arrive unpacked or packed. Unpacked, every element has its own
                    // header, and TryReadFieldHeader keeps consuming while the next header is
                    // still field 3. So values 5, 7 and 9 written under three headers are read as
                    // one run. Packed, the field is length-delimited, and varints are read until
                    // the sub-item is used up.
                    if (reader.WireType != WireType.String)
                    {
                        var num2 = reader.FieldNumber;
                        do
                        {
                            list.Add(reader.ReadInt64());
                        } while (reader.TryReadFieldHeader(num2));
                    }
                    else
                    {
                        var subItemToken = ProtoReader.StartSubItem(reader);
                        while (ProtoReader.HasSubValue(WireType.Variant, reader)) list.Add(reader.ReadInt64());

                        ProtoReader.EndSubItem(subItemToken, reader);
                    }

                    // A reference match means the existing Value list was filled in place, so
                    // nothing is reassigned. Only a newly created list is stored back. Values from
                    // several separate field 3 runs therefore build up in one list instead of
                    // replacing each other.
                    list2 = ((list2 == list) ? null : list);
                    if (list2 != null) surrogate.Value = list2;

                    break;
                // Unknown field numbers are skipped together with their payload, so extra fields
                // do not stop the read.
                default:
                    if (surrogate == null)
                    {
                        var queryElementSurrogate4 = (QueryElementSurrogate<List<long>>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<long>>));
                        ProtoReader.NoteObject(queryElementSurrogate4, reader);
                        surrogate = queryElementSurrogate4;
                    }

                    reader.SkipField();
                    break;
            }

        // Input with no fields at all still yields a fresh instance, so this method never returns
        // null.
        if (surrogate == null)
        {
            var queryElementSurrogate5 = (QueryElementSurrogate<List<long>>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<long>>));
            ProtoReader.NoteObject(queryElementSurrogate5, reader);
            surrogate = queryElementSurrogate5;
        }

        return surrogate;
    }


    /// <summary>
    /// Writes one nullable 64-bit element in the layout that Read accepts: field 1 key, field 2
    /// operator, field 3 values.
    /// </summary>
    private static void Write(QueryElementSurrogate<List<long?>> surrogate, ProtoWriter writer)
    {
        // Only the exact closed type is accepted; any derived type goes to ThrowUnexpectedSubtype.
        if (surrogate.GetType() != typeof(QueryElementSurrogate<List<long?>>))
            ThrowUnexpectedSubtype(typeof(QueryElementSurrogate<List<long?>>), surrogate.GetType());

        var key = surrogate.Key;
        // A null key writes no field 1, so Read leaves Key null on the other side.
        if (key != null)
        {
            ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
            ProtoWriter.WriteString(key, writer);
        }

        var @operator = surrogate.Operator;
        // The operator is always written, even when it holds the default value. Elements written
        // here therefore always carry field 2.
        ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
        switch (@operator)
        {
            case QueryOperator.EqualTo:
                ProtoWriter.WriteInt32(1, writer);
                break;
            case QueryOperator.NotEqualTo:
                ProtoWriter.WriteInt32(2, writer);
                break;
            case QueryOperator.GreaterThan:
                ProtoWriter.WriteInt32(3, writer);
                break;
            case QueryOperator.GreaterThanOrEqualTo:
                ProtoWriter.WriteInt32(4, writer);
                break;
            case QueryOperator.LessThan:
                ProtoWriter.WriteInt32(5, writer);
                break;
            case QueryOperator.LessThanOrEqualTo:
                ProtoWriter.WriteInt32(6, writer);
                break;
            case QueryOperator.Contains:
                ProtoWriter.WriteInt32(7, writer);
                break;
            case QueryOperator.StartsWith:
                ProtoWriter.WriteInt32(8, writer);
                break;
            case QueryOperator.EndsWith:
                ProtoWriter.WriteInt32(9, writer);
                break;
            case QueryOperator.Change:
                ProtoWriter.WriteInt32(10, writer);
                break;
            default:
                ProtoWriter.ThrowEnumException(writer, @operator);
                break;
        }

        var value = surrogate.Value;
        if (value != null)
        {
            using var enumerator = value.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var current = enumerator.Current;
                // Every element gets its own field 3 header, so three values cost three headers.
                // Read accepts this unpacked form as well as the packed one. A null list and an
                // empty list both write no field 3, so Read cannot tell them apart and leaves
                // Value null.
                ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
                // Every element must hold a value, because Nullable<long>.Value throws
                // InvalidOperationException for a null entry.
                ProtoWriter.WriteInt64(current.Value, writer);
            }
        }
    }


    /// <summary>
    /// Follows the 64-bit reader field for field; only the element type differs.
    /// </summary>
    private static QueryElementSurrogate<List<long?>> Read(QueryElementSurrogate<List<long?>> surrogate, ProtoReader reader)
    {
        QueryOperator queryOperator = default;

        int num;
        while ((num = reader.ReadFieldHeader()) > 0)
            switch (num)
            {
                case 1:
                    if (surrogate == null)
                    {
                        var queryElementSurrogate = (QueryElementSurrogate<List<long?>>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<long?>>));
                        ProtoReader.NoteObject(queryElementSurrogate, reader);
                        surrogate = queryElementSurrogate;
                    }

                    var text = reader.ReadString();
                    if (text != null) surrogate.Key = text;
                    break;
                case 2:
                    if (surrogate == null)
                    {
                        var queryElementSurrogate3 = (QueryElementSurrogate<List<long?>>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<long?>>));
                        ProtoReader.NoteObject(queryElementSurrogate3, reader);
                        surrogate = queryElementSurrogate3;
                    }

                    var operatorValue = reader.ReadInt32();
                    switch (operatorValue)
                    {
                        case 1:
                            queryOperator = QueryOperator.EqualTo;
                            break;
                        case 2:
                            queryOperator = QueryOperator.NotEqualTo;
                            break;
                        case 3:
                            queryOperator = QueryOperator.GreaterThan;
                            break;
                        case 4:
                            queryOperator = QueryOperator.GreaterThanOrEqualTo;
                            break;
                        case 5:
                            queryOperator = QueryOperator.LessThan;
                            break;
                        case 6:
                            queryOperator = QueryOperator.LessThanOrEqualTo;
                            break;
                        case 7:
                            queryOperator = QueryOperator.Contains;
                            break;
                        case 8:
                            queryOperator = QueryOperator.StartsWith;
                            break;
                        case 9:
                            queryOperator = QueryOperator.EndsWith;
                            break;
                        case 10:
                            queryOperator = QueryOperator.Change;
                            break;
                        default:
                            reader.ThrowEnumException(typeof(QueryOperator), operatorValue);
                            break;
                    }

                    surrogate.Operator = queryOperator;
                    break;
                case 3:
                    if (surrogate == null)
                    {
                        var queryElementSurrogate2 = (QueryElementSurrogate<List<long?>>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<long?>>));
                        ProtoReader.NoteObject(queryElementSurrogate2, reader);
                        surrogate = queryElementSurrogate2;
                    }

                    var list = surrogate.Value;
                    var list2 = list;
                    if (list == null) list = new List<long?>();

                    if (reader.WireType != WireType.String)
                    {
                        var num2 = reader.FieldNumber;
                        do
                        {
                            // ReadInt64 returns a plain long that is wrapped as long?, so elements
                            // read back are never null.
                            list.Add(reader.ReadInt64());
                        } while (reader.TryReadFieldHeader(num2));
                    }
                    else
                    {
                        var subItemToken = ProtoReader.StartSubItem(reader);
                        while (ProtoReader.HasSubValue(WireType.Variant, reader)) list.Add(reader.ReadInt64());

                        ProtoReader.EndSubItem(subItemToken, reader);
                    }

                    // Value is reassigned only when a new list was created; an existing list has
                    // been appended to in place.
                    list2 = ((list2 == list) ? null : list);
                    if (list2 != null) surrogate.Value = list2;
                    break;
                default:
                    if (surrogate == null)
                    {
                        var queryElementSurrogate4 = (QueryElementSurrogate<List<long?>>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<long?>>));
                        ProtoReader.NoteObject(queryElementSurrogate4, reader);
                        surrogate = queryElementSurrogate4;
                    }

                    reader.SkipField();
                    break;
            }

        if (surrogate == null)
        {
            var queryElementSurrogate5 = (QueryElementSurrogate<List<long?>>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<long?>>));
            ProtoReader.NoteObject(queryElementSurrogate5, reader);
            surrogate = queryElementSurrogate5;
        }

        return surrogate;
    }


    /// <summary>
    /// Writes one signed byte element in the same three-field layout as the nullable 64-bit writer.
    /// </summary>
    private static void Write(QueryElementSurrogate<List<sbyte>> surrogate, ProtoWriter writer)
    {
        if (surrogate.GetType() != typeof(QueryElementSurrogate<List<sbyte>>))
            ThrowUnexpectedSubtype(typeof(QueryElementSurrogate<List<sbyte>>), surrogate.GetType());

        var key = surrogate.Key;
        if (key != null)
        {
            ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
            ProtoWriter.WriteString(key, writer);
        }

        var @operator = surrogate.Operator;
        ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
        switch (@operator)
        {
            case QueryOperator.EqualTo:
                ProtoWriter.WriteInt32(1, writer);
                break;
            case QueryOperator.NotEqualTo:
                ProtoWriter.WriteInt32(2, writer);
                break;
            case QueryOperator.GreaterThan:
                ProtoWriter.WriteInt32(3, writer);
                break;
            case QueryOperator.GreaterThanOrEqualTo:
                ProtoWriter.WriteInt32(4, writer);
                break;
            case QueryOperator.LessThan:
                ProtoWriter.WriteInt32(5, writer);
                break;
            case QueryOperator.LessThanOrEqualTo:
                ProtoWriter.WriteInt32(6, writer);
                break;
            case QueryOperator.Contains:
                ProtoWriter.WriteInt32(7, writer);
                break;
            case QueryOperator.StartsWith:
                ProtoWriter.WriteInt32(8, writer);
                break;
            case QueryOperator.EndsWith:
                ProtoWriter.WriteInt32(9, writer);
                break;
            case QueryOperator.Change:
                ProtoWriter.WriteInt32(10, writer);
                break;
            default:
                ProtoWriter.ThrowEnumException(writer, @operator);
                break;
        }

        var value = surrogate.Value;
        if (value != null)
        {
            using var enumerator = value.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var current = enumerator.Current;
                ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
                // Each sbyte is written as a varint under its own field 3 header. The matching
                // reader uses ReadSByte for both the packed and unpacked forms.
                ProtoWriter.WriteSByte(current, writer);
            }
        }
    }


    /// <summary>
    /// Follows the 64-bit reader field for field, reading each value with ReadSByte.
    /// </summary>
    private static QueryElementSurrogate<List<sbyte>> Read(QueryElementSurrogate<List<sbyte>> surrogate, ProtoReader reader)
    {
        QueryOperator queryOperator = default;

        int num;
        while ((num = reader.ReadFieldHeader()) > 0)
            switch (num)
            {
                case 1:
                    if (surrogate == null)
                    {
                        var queryElementSurrogate = (QueryElementSurrogate<List<sbyte>>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<sbyte>>));
                        ProtoReader.NoteObject(queryElementSurrogate, reader);
                        surrogate = queryElementSurrogate;
                    }

                    var text = reader.ReadString();
                    if (text != null) surrogate.Key = text;

                    break;
                case 2:
                    if (surrogate == null)
                    {
                        var queryElementSurrogate3 = (QueryElementSurrogate<List<sbyte>>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<sbyte>>));
                        ProtoReader.NoteObject(queryElementSurrogate3, reader);
                        surrogate = queryElementSurrogate3;
                    }

                    var operatorValue = reader.ReadInt32();
                    switch (operatorValue)
                    {
                        case 1:
                            queryOperator = QueryOperator.EqualTo;
                            break;
                        case 2:
                            queryOperator = QueryOperator.NotEqualTo;
                            break;
                        case 3:
                            queryOperator = QueryOperator.GreaterThan;
                            break;
                        case 4:
                            queryOperator = QueryOperator.GreaterThanOrEqualTo;
                            break;
                        case 5:
                            queryOperator = QueryOperator.LessThan;
                            break;
                        case 6:
                            queryOperator = QueryOperator.LessThanOrEqualTo;
                            break;
                        case 7:
                            queryOperator = QueryOperator.Contains;
                            break;
                        case 8:
                            queryOperator = QueryOperator.StartsWith;
                            break;
                        case 9:
                            queryOperator = QueryOperator.EndsWith;
                            break;
                        case 10:
                            queryOperator = QueryOperator.Change;
                            break;
                        default:
                            reader.ThrowEnumException(typeof(QueryOperator), operatorValue);
                            break;
                    }

                    surrogate.Operator = queryOperator;
                    break;
                case 3:
                    if (surrogate == null)
                    {
                        var queryElementSurrogate2 = (QueryElementSurrogate<List<sbyte>>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<sbyte>>));
                        ProtoReader.NoteObject(queryElementSurrogate2, reader);
                        surrogate = queryElementSurrogate2;
                    }

                    var list = surrogate.Value;
                    var list2 = list;
                    if (list == null) list = new List<sbyte>();

                    if (reader.WireType != WireType.String)
                    {
                        var num2 = reader.FieldNumber;
                        do
                        {
                            list.Add(reader.ReadSByte());
                        } while (reader.TryReadFieldHeader(num2));
                    }
                    else
                    {
                        var subItemToken = ProtoReader.StartSubItem(reader);
                        while (ProtoReader.HasSubValue(WireType.Variant, reader)) list.Add(reader.ReadSByte());

                        ProtoReader.EndSubItem(subItemToken, reader);
                    }

                    // As in the other readers, an existing list is kept and appended to, and only
                    // a newly created list is stored in Value.
                    list2 = ((list2 == list) ? null : list);
                    if (list2 != null) surrogate.Value = list2;
                    break;
                default:
                    if (surrogate == null)
                    {
                        var queryElementSurrogate4 = (QueryElementSurrogate<List<sbyte>>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<sbyte>>));
                        ProtoReader.NoteObject(queryElementSurrogate4, reader);
                        surrogate = queryElementSurrogate4;
                    }

                    reader.SkipField();
                    break;
            }

        if (surrogate == null)
        {
            var queryElementSurrogate5 = (QueryElementSurrogate<List<sbyte>>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<sbyte>>));
            ProtoReader.NoteObject(queryElementSurrogate5, reader);
            surrogate = queryElementSurrogate5;
        }

        return surrogate;
    }
}
