using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Protobuf.Contracts;
using ProtoBuf;
using ProtoBuf.Meta;
using VelnoLin.Tools.Extensions.Query;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : global::ProtoBuf.Meta.TypeModel
{
    /// <summary>
    /// Reads one QueryListSurrogate from the wire: 1 = query elements, 2 = Guid, 3 = nested
    /// sub-lists, 4 = list kind, 5 = order-by. Unknown fields are skipped, so a message from a
    /// writer with extra fields still reads.
    /// </summary>
    private static QueryListSurrogate ReadQueryListSurrogate(object value, object reader)
    {
        QueryListType listType = default(QueryListType);
        SubItemToken token;
        int fieldNumber;

        while ((fieldNumber = ReadFieldHeader2(reader)) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                {
                    if (value == null)
                    {
                        // The instance is created lazily on the first field and built without
                        // running a constructor, so any field initialisers are not applied; every
                        // branch and the exit path repeat this so the caller always receives a
                        // non-null object.
                        QueryListSurrogate surrogate = (QueryListSurrogate)CreateUninitializedObject(GetTypeFromHandle(typeof(QueryListSurrogate).TypeHandle));
                        // The new object is noted with the reader before its fields are filled, so
                        // that references met later in the stream can point back to it.
                        NoteReaderObject(surrogate, reader);
                        value = surrogate;
                    }

                    List<QueryElementSurrogate> elements = ((QueryListSurrogate)value).QueryElements;
                    // The original reference is kept so that the property is reassigned only when
                    // a new list had to be created; an existing list is appended to in place, so
                    // elements already present are kept, not replaced.
                    List<QueryElementSurrogate> originalElements = elements;
                    if (elements == null)
                    {
                        elements = new List<QueryElementSurrogate>();
                    }

                    // Repeated field 1 entries arrive one after another with the same field
                    // number; the loop keeps consuming while the next header matches and stops at
                    // the first different field, leaving it for the outer loop.
                    int elementField = GetReaderFieldNumber(reader);
                    do
                    {
                        token = StartReaderSubItem(reader);
                        // Each element is a length-delimited sub-message, so it is read between
                        // StartReaderSubItem and EndReaderSubItem; skipping either call would
                        // desynchronise the reader for every field that follows.
                        object element = ForwardReadQueryElementSurrogate(null, reader);
                        EndReaderSubItem(token, reader);
                        elements.Add((QueryElementSurrogate)element);
                    }
                    while (TryReadFieldHeader2(reader, elementField));

                    if (originalElements != elements)
                    {
                        ((QueryListSurrogate)value).QueryElements = elements;
                    }
                    break;
                }
                case 2:
                {
                    if (value == null)
                    {
                        QueryListSurrogate surrogate = (QueryListSurrogate)BclHelpers.GetUninitializedObject(GetTypeFromHandle(typeof(QueryListSurrogate).TypeHandle));
                        NoteReaderObject(surrogate, reader);
                        value = surrogate;
                    }

                    // A repeated field 2 simply overwrites the Guid, so the last value on the wire
                    // wins.
                    Guid guid = ReadGuid(reader);
                    ((QueryListSurrogate)value).Guid = guid;
                    break;
                }
                case 3:
                {
                    if (value == null)
                    {
                        QueryListSurrogate surrogate = (QueryListSurrogate)CreateUninitializedObject(typeof(QueryListSurrogate));
                        ProtoReader.NoteObject(surrogate, (ProtoReader)reader);
                        value = surrogate;
                    }

                    List<QueryListSurrogate> subLists = ((QueryListSurrogate)value).SubQueryLists;
                    List<QueryListSurrogate> originalSubLists = subLists;
                    if (subLists == null)
                    {
                        subLists = new List<QueryListSurrogate>();
                    }

                    int subListField = GetReaderFieldNumber(reader);
                    do
                    {
                        token = StartReaderSubItem(reader);
                        // Sub-lists use this same surrogate format, so nesting depth is bounded
                        // only by the input and reader limits.
                        object subList = ForwardReadQueryListSurrogate(null, reader);
                        EndReaderSubItem(token, reader);
                        subLists.Add((QueryListSurrogate)subList);
                    }
                    while (((ProtoReader)reader).TryReadFieldHeader(subListField));

                    if (originalSubLists != subLists)
                    {
                        ((QueryListSurrogate)value).SubQueryLists = subLists;
                    }
                    break;
                }
                case 4:
                {
                    if (value == null)
                    {
                        QueryListSurrogate surrogate = (QueryListSurrogate)CreateUninitializedObject(GetTypeFromHandle(typeof(QueryListSurrogate).TypeHandle));
                        NoteReaderObject(surrogate, reader);
                        value = surrogate;
                    }

                    // The wire values 1, 2 and 3 are fixed for AndQueryList, OrQueryList and
                    // SubLogicalQuery; any other number throws rather than storing an undefined
                    // enum value. Changing this mapping breaks data already stored.
                    int wireValue = ReadInt322(reader);
                    switch (wireValue)
                    {
                        case 1:
                            listType = QueryListType.AndQueryList;
                            break;
                        case 2:
                            listType = QueryListType.OrQueryList;
                            break;
                        case 3:
                            listType = QueryListType.SubLogicalQuery;
                            break;
                        default:
                            ThrowReaderEnumException(reader, typeof(QueryListType), wireValue);
                            break;
                    }

                    // The kind is set through a helper rather than a property assignment on the
                    // surrogate.
                    SetQueryListType(value, listType);
                    break;
                }
                case 5:
                {
                    if (value == null)
                    {
                        QueryListSurrogate surrogate = (QueryListSurrogate)CreateUninitializedObject(typeof(QueryListSurrogate));
                        NoteReaderObject(surrogate, reader);
                        value = surrogate;
                    }

                    // The existing order-by is passed in so a second field 5 merges into it
                    // instead of replacing it.
                    object currentOrderBy = GetQueryOrderBy(value);
                    token = StartReaderSubItem(reader);
                    object orderByValue = ForwardReadOrderBySurrogate(currentOrderBy, reader);
                    EndReaderSubItem(token, reader);
                    OrderBySurrogate orderBy = (OrderBySurrogate)orderByValue;
                    // A null result leaves any current QueryOrderBy untouched.
                    if (orderBy != null)
                    {
                        ((QueryListSurrogate)value).QueryOrderBy = orderBy;
                    }
                    break;
                }
                default:
                {
                    if (value == null)
                    {
                        QueryListSurrogate surrogate = (QueryListSurrogate)CreateUninitializedObject(GetTypeFromHandle(typeof(QueryListSurrogate).TypeHandle));
                        NoteReaderObject(surrogate, reader);
                        value = surrogate;
                    }

                    ((ProtoReader)reader).SkipField();
                    break;
                }
            }
        }

        if (value == null)
        {
            QueryListSurrogate surrogate = (QueryListSurrogate)CreateUninitializedObject(GetTypeFromHandle(typeof(QueryListSurrogate).TypeHandle));
            NoteReaderObject(surrogate, reader);
            value = surrogate;
        }

        return (QueryListSurrogate)value;
    }

    /// <summary>
    /// Only the exact OrQueryList type is accepted; a derived type throws because its extra members
    /// would not be written.
    /// </summary>
    private static void ThrowUnexpectedOrQueryListSubtype(object value, object writer)
    {
        if (value.GetType() != GetTypeFromHandle(typeof(OrQueryList).TypeHandle))
        {
            ThrowUnexpectedSubtype(GetTypeFromHandle(typeof(OrQueryList).TypeHandle), value.GetType());
        }
    }

    /// <summary>
    /// OrQueryList carries no fields of its own on the wire: every field is skipped and the result
    /// is an empty OrQueryList, never null.
    /// </summary>
    private static OrQueryList ReadOrQueryList(object value, object reader)
    {
        while (ReadFieldHeader2(reader) > 0)
        {
            if (value == null)
            {
                OrQueryList orQueryList = (OrQueryList)CreateUninitializedObject(GetTypeFromHandle(typeof(OrQueryList).TypeHandle));
                NoteReaderObject(orQueryList, reader);
                value = orQueryList;
            }

            ((ProtoReader)reader).SkipField();
        }

        if (value == null)
        {
            OrQueryList orQueryList = (OrQueryList)BclHelpers.GetUninitializedObject(GetTypeFromHandle(typeof(OrQueryList).TypeHandle));
            ProtoReader.NoteObject(orQueryList, (ProtoReader)reader);
            value = orQueryList;
        }

        return (OrQueryList)value;
    }

    /// <summary>
    /// Writes field 1 (direction, always present) then field 2 (property name, only when non-null).
    /// An empty string is still written, and only a null name omits field 2.
    /// </summary>
    private static void WriteOrderByElement(object value, object writer)
    {
        if (value.GetType() != typeof(OrderByElement))
        {
            TypeModel.ThrowUnexpectedSubtype(GetTypeFromHandle(typeof(OrderByElement).TypeHandle), value.GetType());
        }

        QueryOrderType direction = ((OrderByElement)value).OrderDirection;
        // The header is written before the value is checked, so an undefined direction throws
        // after a partial field has been emitted; the writer output should then be discarded.
        WriteFieldHeader(1, WireType.Variant, writer);
        switch (direction)
        {
            // Ascending = 1, Descending = 2, None = 3; these numbers must match the read side in
            // ReadOrderByElement.
            case QueryOrderType.Ascending:
                ProtoWriter.WriteInt32(1, (ProtoWriter)writer);
                break;
            case QueryOrderType.Descending:
                WriteInt32(2, writer);
                break;
            case QueryOrderType.None:
                ProtoWriter.WriteInt32(3, (ProtoWriter)writer);
                break;
            default:
                ProtoWriter.ThrowEnumException((ProtoWriter)writer, direction);
                break;
        }

        object propertyName = GetOrderByElementPropertyName(value);
        if (propertyName != null)
        {
            ProtoWriter.WriteFieldHeader(2, WireType.String, (ProtoWriter)writer);
            WriteString(propertyName, writer);
        }
    }

    /// <summary>
    /// Reads an OrderByElement; when no direction field is present, the direction is left as it was
    /// constructed (uninitialised instance, so the enum's zero value), not set to None.
    /// </summary>
    private static OrderByElement ReadOrderByElement(object value, object reader)
    {
        QueryOrderType direction = default(QueryOrderType);
        int fieldNumber;

        while ((fieldNumber = ReadFieldHeader2(reader)) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                {
                    if (value == null)
                    {
                        OrderByElement element = (OrderByElement)CreateUninitializedObject(GetTypeFromHandle(typeof(OrderByElement).TypeHandle));
                        NoteReaderObject(element, reader);
                        value = element;
                    }

                    int wireValue = ReadInt322(reader);
                    switch (wireValue)
                    {
                        case 1:
                            direction = QueryOrderType.Ascending;
                            break;
                        case 2:
                            direction = QueryOrderType.Descending;
                            break;
                        case 3:
                            direction = QueryOrderType.None;
                            break;
                        default:
                            ThrowReaderEnumException(reader, GetTypeFromHandle(typeof(QueryOrderType).TypeHandle), wireValue);
                            break;
                    }

                    SetOrderByElementDirection(value, direction);
                    break;
                }
                case 2:
                {
                    if (value == null)
                    {
                        OrderByElement element = (OrderByElement)CreateUninitializedObject(GetTypeFromHandle(typeof(OrderByElement).TypeHandle));
                        ProtoReader.NoteObject(element, (ProtoReader)reader);
                        value = element;
                    }

                    // A null string is not assigned, keeping any property name already on the
                    // element.
                    string propertyName = (string)ReadString2(reader);
                    if (propertyName != null)
                    {
                        SetOrderByElementPropertyName(value, propertyName);
                    }
                    break;
                }
                default:
                {
                    if (value == null)
                    {
                        OrderByElement element = (OrderByElement)CreateUninitializedObject(typeof(OrderByElement));
                        NoteReaderObject(element, reader);
                        value = element;
                    }

                    SkipReaderField(reader);
                    break;
                }
            }
        }

        // An empty message still yields an OrderByElement instance, so callers never see null from
        // this reader.
        if (value == null)
        {
            OrderByElement element = (OrderByElement)BclHelpers.GetUninitializedObject(GetTypeFromHandle(typeof(OrderByElement).TypeHandle));
            ProtoReader.NoteObject(element, (ProtoReader)reader);
            value = element;
        }

        return (OrderByElement)value;
    }
}
