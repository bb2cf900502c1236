using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Protobuf.Contracts;
using VelnoLin.Tools.Extensions.Query;

namespace VelnoLin.Data.Serialization.Protobuf
{
    public sealed partial class OwsTypeModel : ProtoBuf.Meta.TypeModel
    {
        #region QueryListType
        private static void Write(QueryListType o, object @as)
        {
            // The enum goes out as a varint on field 1; the writer needs the header before the
            // value, so the header must stay ahead of the switch.
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, (global::ProtoBuf.ProtoWriter)@as);
            switch (o)
            {
                // The wire numbers are Inclusive=1, Exclusive=2, Or=3, whatever the enum's own
                // values are. Both Read methods decode the same table, so all three must change
                // together.
                case QueryListType.Exclusive:
                {
                    global::ProtoBuf.ProtoWriter.WriteInt32(2, (global::ProtoBuf.ProtoWriter)@as);
                    break;
                }
                case QueryListType.Inclusive:
                {
                    global::ProtoBuf.ProtoWriter.WriteInt32(1, (global::ProtoBuf.ProtoWriter)@as);
                    break;
                }
                case QueryListType.Or:
                {
                    global::ProtoBuf.ProtoWriter.WriteInt32(3, (global::ProtoBuf.ProtoWriter)@as);
                    break;
                }
                // Any QueryListType value outside the three named members cannot be written and
                // raises an error instead of putting an unknown number on the wire.
                default:
                {
                    ThrowEnumWriteException(@as, o);
                    break;
                }
            }
        
            return;
        }
        
        /// <summary>
        /// The incoming o is ignored; the result comes only from the varint read, and any number
        /// other than 1, 2 or 3 throws.
        /// </summary>
        private static QueryListType Read(QueryListType o, object @as)
        {
            QueryListType result = default;
            var value = ReadInt322(@as);
            switch (value)
            {
                case 1:
                {
                    result = global::VelnoLin.Tools.Extensions.Query.QueryListType.Inclusive;
                    break;
                }
                case 2:
                {
                    result = global::VelnoLin.Tools.Extensions.Query.QueryListType.Exclusive;
                    break;
                }
                case 3:
                {
                    result = global::VelnoLin.Tools.Extensions.Query.QueryListType.Or;
                    break;
                }
                default:
                {
                    ((global::ProtoBuf.ProtoReader)@as).ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.QueryListType), value);
                    break;
                }
            }
        
            return result;
        }
        #endregion
        
        #region QueryList
        /// <summary>
        /// Reads a QueryList as its surrogate and casts it back at the end. If o converts to an
        /// existing surrogate, fields are merged into it; otherwise an uninitialized instance is
        /// created lazily.
        /// </summary>
        private static QueryList ReadQueryList(object o, object @as)
        {
            var reader = (global::ProtoBuf.ProtoReader)@as;
            var dto = (QueryListSurrogate)ConvertQueryListToSurrogate(o);
            QueryListType queryListType = default;
            OrderBySurrogate queryOrderBy = default;

            // NoteReaderObject registers the new instance with the reader right after creation,
            // before any nested item is read, so references back to it within the stream can
            // resolve.
            void EnsureSurrogate()
            {
                if (dto != null) return;
                dto = (QueryListSurrogate)CreateUninitializedObject(GetTypeFromHandle(typeof(QueryListSurrogate).TypeHandle));
                NoteReaderObject(dto, @as);
            }

            int field;
            while ((field = ReadFieldHeader2(@as)) > 0)
            {
                switch (field)
                {
                    case 1:
                    {
                        EnsureSurrogate();
                        var elements = dto.QueryElements;
                        var list = elements ?? new List<QueryElementSurrogate>();
                        var fieldNumber = GetReaderFieldNumber(@as);
                        // Packed-style repeats are not used. Each element is its own
                        // length-delimited sub-item, and the loop keeps consuming while the next
                        // header carries the same field number.
                        do
                        {
                            var token = StartReaderSubItem(@as);
                            var element = ForwardReadQueryElementSurrogate(null, @as);
                            EndReaderSubItem(token, @as);
                            list.Add((QueryElementSurrogate)element);
                        } while (TryReadFieldHeader2(@as, fieldNumber));

                        // A list that already existed is appended to in place, so repeated field-1
                        // blocks accumulate rather than replace. The property is assigned only
                        // when a new list was created.
                        if (list != elements) dto.QueryElements = list;
                        break;
                    }
                    case 2:
                    {
                        EnsureSurrogate();
                        var guid = ReadGuid(@as);
                        SetSurrogateGuid(dto, guid);
                        break;
                    }
                    case 3:
                    {
                        EnsureSurrogate();
                        var subQueryLists = dto.SubQueryLists;
                        var list = subQueryLists ?? new List<QueryListSurrogate>();
                        var fieldNumber = GetReaderFieldNumber(@as);
                        do
                        {
                            var token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            var item = ForwardReadQueryListSurrogate(null, @as);
                            EndReaderSubItem(token, @as);
                            list.Add((QueryListSurrogate)item);
                        } while (TryReadFieldHeader2(@as, fieldNumber));

                        if (list != subQueryLists) dto.SubQueryLists = list;
                        break;
                    }
                    case 4:
                    {
                        EnsureSurrogate();
                        // This reads the same number table as Read(QueryListType, ...). An unknown
                        // number throws before SetQueryListType is reached.
                        var value = reader.ReadInt32();
                        switch (value)
                        {
                            case 1:
                                queryListType = QueryListType.Inclusive;
                                break;
                            case 2:
                                queryListType = QueryListType.Exclusive;
                                break;
                            case 3:
                                queryListType = QueryListType.Or;
                                break;
                            default:
                                reader.ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.QueryListType), value);
                                break;
                        }

                        SetQueryListType(dto, queryListType);
                        break;
                    }
                    case 5:
                    {
                        EnsureSurrogate();
                        var token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        // The existing ordering is passed in so a repeated field 5 merges into it.
                        // A null result leaves the stored ordering unchanged.
                        var orderBy = ReadOrderBySurrogate(dto.QueryOrderBy, @as);
                        EndReaderSubItem(token, @as);
                        queryOrderBy = orderBy;
                        if (queryOrderBy != null) SetQueryOrderBy(dto, queryOrderBy);
                        break;
                    }
                    default:
                    {
                        EnsureSurrogate();
                        // Unknown fields are skipped, not rejected, so streams carrying extra
                        // fields still load.
                        reader.SkipField();
                        break;
                    }
                }
            }

            // An empty message with no fields still produces a non-null QueryList.
            EnsureSurrogate();
            return (QueryList)dto;
        }
        #endregion
        
        #region OrderBy
        private static void WriteOrderBy(object o, object @as)
        {
            var dto = (OrderBySurrogate)ConvertOrderByToSurrogate(o);
            // Only the exact surrogate type is accepted, because a subclass's extra members would
            // be lost silently.
            if (dto.GetType() != typeof(OrderBySurrogate)) ThrowUnexpectedSubtype(typeof(OrderBySurrogate), dto.GetType());
            if (dto.OrderByElements is { } a)
            {
                foreach (var item in a)
                {
                    // Each ordering element is written as its own field-1 sub-item, matching the
                    // repeated-header loop used when reading.
                    ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, (ProtoBuf.ProtoWriter) @as);
                    var token = ProtoBuf.ProtoWriter.StartSubItem(item, (ProtoBuf.ProtoWriter) @as);
                    ForwardWriteOrderByElement(item, @as);
                    ProtoBuf.ProtoWriter.EndSubItem(token, (ProtoBuf.ProtoWriter) @as);
                }
            }

            // The coalesce flag is always written, even when false and even when there are no
            // elements.
            var isCoalesce = GetOrderByIsCoalesce(dto);
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, (ProtoBuf.ProtoWriter) @as);
            global::ProtoBuf.ProtoWriter.WriteBoolean(isCoalesce, (global::ProtoBuf.ProtoWriter)@as);
        }
        #endregion
    }
}
