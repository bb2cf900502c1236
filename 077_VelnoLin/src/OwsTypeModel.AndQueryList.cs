using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;
using VelnoLin.Data.Dto.Protobuf.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Query;
using QueryOperator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator;

namespace VelnoLin.Data.Serialization.Protobuf;

/// <summary>
/// Type model manager for protobuf types.
/// </summary>
public sealed partial class OwsTypeModel : TypeModel
{
    /// <summary>
    /// Reads a query condition whose value is a list of Sex, as in the field layout that
    /// WriteQueryList writes for elements: field 1 key, 2 operator, 3 values. Unknown fields are
    /// skipped, so newer senders stay readable.
    /// </summary>
    private static QueryElementSurrogate<List<Sex>> Read(QueryElementSurrogate<List<Sex>> value, object state)
    {
        var reader = (ProtoReader)state;
        QueryOperator queryOperator = default;
        Sex sex = default;
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            // The target is created lazily on the first field header and noted with the reader
            // before any member is set, so reference tracking sees it before nested data does.
            if (value == null)
            {
                value = (QueryElementSurrogate<List<Sex>>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<Sex>>));
                ProtoReader.NoteObject(value, reader);
            }

            switch (fieldNumber)
            {
                case 1:
                {
                    var key = reader.ReadString();
                    // A null string leaves the existing key untouched rather than clearing it.
                    if (key != null)
                        value.Key = key;
                    break;
                }
                case 2:
                {
                    int wireValue = reader.ReadInt32();
                    // Wire numbers are 1-based and map one to one onto operators. A value outside
                    // 1 to 10 throws, so the operator set and this table must change together.
                    switch (wireValue)
                    {
                        case 1: queryOperator = QueryOperator.EqualTo; break;
                        case 2: queryOperator = QueryOperator.NotEqualTo; break;
                        case 3: queryOperator = QueryOperator.GreaterThan; break;
                        case 4: queryOperator = QueryOperator.GreaterThanOrEqualTo; break;
                        case 5: queryOperator = QueryOperator.LessThan; break;
                        case 6: queryOperator = QueryOperator.LessThanOrEqualTo; break;
                        case 7: queryOperator = QueryOperator.Contains; break;
                        case 8: queryOperator = QueryOperator.StartsWith; break;
                        case 9: queryOperator = QueryOperator.EndsWith; break;
                        case 10: queryOperator = QueryOperator.In; break;
                        default: reader.ThrowEnumException(typeof(QueryOperator), wireValue); break;
                    }

                    value.Operator = queryOperator;
                    break;
                }
                case 3:
                {
                    // Values read here are appended to any list already on the target, so a
                    // repeated field 3 extends the list instead of replacing it.
                    var existing = value.Value;
                    var list = existing ?? new List<Sex>();
                    // Non-string wire type means unpacked encoding, with one field header per
                    // value. TryReadFieldHeader keeps consuming consecutive fields with the same
                    // number. For example, three headers for field 3 carrying 1, 2, 3 give Male,
                    // Female, Other.
                    if (reader.WireType != WireType.String)
                    {
                        int listField = reader.FieldNumber;
                        do
                        {
                            int wireValue = reader.ReadInt32();
                            switch (wireValue)
                            {
                                case 1: sex = Sex.Male; break;
                                case 2: sex = Sex.Female; break;
                                case 3: sex = Sex.Other; break;
                                default: reader.ThrowEnumException(typeof(Sex), wireValue); break;
                            }

                            list.Add(sex);
                        } while (reader.TryReadFieldHeader(listField));
                    }
                    else
                    {
                        // String wire type means packed encoding: a length-prefixed block of
                        // varints that is read until the sub-item is exhausted.
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        while (ProtoReader.HasSubValue(WireType.Variant, reader))
                        {
                            int wireValue = reader.ReadInt32();
                            switch (wireValue)
                            {
                                case 1: sex = Sex.Male; break;
                                case 2: sex = Sex.Female; break;
                                case 3: sex = Sex.Other; break;
                                default: reader.ThrowEnumException(typeof(Sex), wireValue); break;
                            }

                            list.Add(sex);
                        }

                        ProtoReader.EndSubItem(token, reader);
                    }

                    // The property is assigned only when a new list was created, so an existing
                    // list instance is kept.
                    if (!ReferenceEquals(existing, list))
                        value.Value = list;
                    break;
                }
                default:
                    reader.SkipField();
                    break;
            }
        }

        // An empty message still yields an instance rather than null.
        if (value == null)
        {
            value = (QueryElementSurrogate<List<Sex>>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<Sex>>));
            ProtoReader.NoteObject(value, reader);
        }

        return value;
    }

    private static void WriteAndQueryList(object value, object state)
    {
        // Only the exact AndQueryList type is accepted. A derived type throws because this model
        // has no fields to write for it.
        if (value.GetType() == GetTypeFromHandle(typeof(AndQueryList).TypeHandle))
            return;

        ThrowUnexpectedSubtype(GetTypeFromHandle(typeof(AndQueryList).TypeHandle), value.GetType());
    }

    /// <summary>
    /// AndQueryList carries no serialized fields of its own, so every field is skipped. An instance
    /// is still produced, even for empty input.
    /// </summary>
    private static AndQueryList ReadAndQueryList(object value, object state)
    {
        while (((ProtoReader)state).ReadFieldHeader() > 0)
        {
            if (value == null)
            {
                var created = (AndQueryList)CreateUninitializedObject(GetTypeFromHandle(typeof(AndQueryList).TypeHandle));
                ProtoReader.NoteObject(created, (ProtoReader)state);
                value = created;
            }

            SkipReaderField(state);
        }

        if (value == null)
        {
            var created = (AndQueryList)CreateUninitializedObject(GetTypeFromHandle(typeof(AndQueryList).TypeHandle));
            NoteReaderObject(created, state);
            value = created;
        }

        return (AndQueryList)value;
    }

    private static void WriteQueryList(object value, object state)
    {
        var writer = (ProtoWriter)state;
        // Writing goes through the surrogate, and the surrogate must be exactly
        // QueryListSurrogate.
        var surrogate = (QueryListSurrogate)ConvertQueryListToSurrogate(value);
        if (surrogate.GetType() != GetTypeFromHandle(typeof(QueryListSurrogate).TypeHandle))
        {
            ThrowUnexpectedSubtype(GetTypeFromHandle(typeof(QueryListSurrogate).TypeHandle), surrogate.GetType());
        }

        var elements = surrogate.QueryElements;
        if (elements != null)
        {
            foreach (var element in elements)
            {
                // Each element is written as a length-delimited sub-message under field 1, in list
                // order. A null collection writes nothing.
                WriteFieldHeader(1, WireType.String, state);
                SubItemToken token = StartWriterSubItem(element, state);
                WriteQueryElement(element, state);
                ProtoWriter.EndSubItem(token, writer);
            }
        }

        Guid guid = surrogate.Guid;
        // The Guid is written unconditionally, so field 2 is always present.
        WriteFieldHeader(2, WireType.String, state);
        BclHelpers.WriteGuid(guid, writer);

        var subQueryLists = surrogate.SubQueryLists;
        if (subQueryLists != null)
        {
            foreach (var subQueryList in subQueryLists)
            {
                WriteFieldHeader(3, WireType.String, state);
                SubItemToken token = ProtoWriter.StartSubItem(subQueryList, writer);
                // Sub-lists recurse through field 3, so nesting depth follows the data.
                ForwardWriteQueryList2(subQueryList, state);
                EndWriterSubItem(token, state);
            }
        }

        QueryListType listType = GetQueryListType(surrogate);
        WriteFieldHeader(4, WireType.Variant, state);
        // The list type is always written as 1, 2 or 3 under field 4. Any other value throws
        // rather than being written.
        switch (listType)
        {
            case QueryListType.And:
                WriteInt32(1, state);
                break;
            case QueryListType.Or:
                WriteInt32(2, state);
                break;
            case QueryListType.Not:
                ProtoWriter.WriteInt32(3, writer);
                break;
            default:
                ThrowEnumWriteException(state, listType);
                break;
        }

        object orderBy = GetQueryOrderBy(surrogate);
        // Ordering is optional; field 5 is omitted when it is null.
        if (orderBy != null)
        {
            ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
            SubItemToken token = StartWriterSubItem(orderBy, state);
            WriteOrderBy2(orderBy, state);
            EndWriterSubItem(token, state);
        }
    }
}
