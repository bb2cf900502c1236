namespace VelnoLin.Data.Serialization.Protobuf;

using global::System;
using global::ProtoBuf;
using global::ProtoBuf.Meta;

public sealed partial class OwsTypeModel : ProtoBuf.Meta.TypeModel
{
    /// <summary>
    /// Reads an OrderBy through its surrogate: the fields fill an OrderBySurrogate, and that
    /// surrogate is converted back to an OrderBy at the end.
    /// </summary>
    private static VelnoLin.Tools.Extensions.Query.OrderBy ReadOrderBy(object value, object reader)
    {
        // Any existing value is converted to the surrogate first, so incoming fields are merged
        // into it rather than replacing it.
        VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate inst = (VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate)(VelnoLin.Tools.Extensions.Query.OrderBy)value;
        int num;
        while ((num = ((ProtoBuf.ProtoReader)reader).ReadFieldHeader()) > 0)
        {
            if (num == 1)
            {
                if (inst == null)
                {
                    // The instance is created without running a constructor or field initialisers,
                    // so OrderByElements stays null until field 1 arrives.
                    inst = (VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate)CreateUninitializedObject(GetTypeFromHandle(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate).TypeHandle));
                    // The new object is registered with the reader as soon as it exists, before
                    // any child is read, so reference tracking sees objects in the order they are
                    // read.
                    NoteReaderObject(inst, reader);
                }

                System.Collections.Generic.List<VelnoLin.Tools.Extensions.Query.OrderByElement> original = inst.OrderByElements;
                System.Collections.Generic.List<VelnoLin.Tools.Extensions.Query.OrderByElement> elements = original;
                // An existing list is appended to rather than replaced, so merging into a
                // populated value adds elements.
                if (elements == null)
                {
                    elements = new System.Collections.Generic.List<VelnoLin.Tools.Extensions.Query.OrderByElement>();
                }

                int fieldNumber = GetReaderFieldNumber(reader);
                // Consecutive field-1 entries are read in one pass. A repeated field then gives
                // one element per entry, and the list is never left empty once field 1 is seen.
                do
                {
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem((ProtoBuf.ProtoReader)reader);
                    object element = ForwardReadOrderByElement(null, reader);
                    EndReaderSubItem(token, reader);
                    elements.Add((VelnoLin.Tools.Extensions.Query.OrderByElement)element);
                }
                while (((ProtoBuf.ProtoReader)reader).TryReadFieldHeader(fieldNumber));

                // The list is assigned back only when a new one was created. An existing list
                // already holds the new elements.
                if (original != elements)
                {
                    inst.OrderByElements = elements;
                }

                continue;
            }

            if (num == 2)
            {
                if (inst == null)
                {
                    inst = (VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate)CreateUninitializedObject(GetTypeFromHandle(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate).TypeHandle));
                    NoteReaderObject(inst, reader);
                }

                bool isCoalesce = ReadBoolean2(reader);
                SetOrderByIsCoalesce(inst, isCoalesce);
                continue;
            }

            // An object is created even for an unknown field, so a message with only unrecognised
            // fields still gives a non-null result.
            if (inst == null)
            {
                inst = (VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate)CreateUninitializedObject(GetTypeFromHandle(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate).TypeHandle));
                ProtoBuf.ProtoReader.NoteObject(inst, (ProtoBuf.ProtoReader)reader);
            }

            SkipReaderField(reader);
        }

        // An empty message still gives an instance, so this method never returns a surrogate that
        // is null.
        if (inst == null)
        {
            inst = (VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate)CreateUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate));
            ProtoBuf.ProtoReader.NoteObject(inst, (ProtoBuf.ProtoReader)reader);
        }

        value = ConvertOrderByFromSurrogate(inst);
        return (VelnoLin.Tools.Extensions.Query.OrderBy)value;
    }

    private static void WriteOrderBy2(object value, object writer)
    {
        // Only the exact surrogate type is accepted. A subclass throws instead of being written
        // without its extra fields.
        if (value.GetType() != GetTypeFromHandle(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate).TypeHandle))
        {
            ThrowUnexpectedSubtype(GetTypeFromHandle(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate).TypeHandle), value.GetType());
        }

        System.Collections.Generic.List<VelnoLin.Tools.Extensions.Query.OrderByElement> elements = ((VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate)value).OrderByElements;
        if (elements != null)
        {
            foreach (VelnoLin.Tools.Extensions.Query.OrderByElement elem in elements)
            {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, (ProtoBuf.ProtoWriter)writer);
                ProtoBuf.SubItemToken token = StartWriterSubItem(elem, writer);
                ForwardWriteOrderByElement(elem, writer);
                EndWriterSubItem(token, writer);
            }
        }

        // IsCoalesce is always written, even when false, so a reader always receives field 2.
        bool isCoalesce = GetOrderByIsCoalesce(value);
        WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, writer);
        WriteBoolean(isCoalesce, writer);
    }

    /// <summary>
    /// This mirrors ReadOrderBy but returns the surrogate itself, with no conversion back to
    /// OrderBy.
    /// </summary>
    private static VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate ReadOrderBySurrogate(object value, object reader)
    {
        int num;
        while ((num = ((ProtoBuf.ProtoReader)reader).ReadFieldHeader()) > 0)
        {
            if (num == 1)
            {
                if (value == null)
                {
                    VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate created = (VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate)CreateUninitializedObject(GetTypeFromHandle(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate).TypeHandle));
                    NoteReaderObject(created, reader);
                    value = created;
                }

                System.Collections.Generic.List<VelnoLin.Tools.Extensions.Query.OrderByElement> elements = ((VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate)value).OrderByElements;
                System.Collections.Generic.List<VelnoLin.Tools.Extensions.Query.OrderByElement> original = elements;
                if (elements == null)
                {
                    elements = new System.Collections.Generic.List<VelnoLin.Tools.Extensions.Query.OrderByElement>();
                }

                // Repeats of the field number just read are collected into the same list.
                int fieldNumber = GetReaderFieldNumber(reader);
                do
                {
                    ProtoBuf.SubItemToken token = StartReaderSubItem(reader);
                    VelnoLin.Tools.Extensions.Query.OrderByElement element = ReadOrderByElement(null, reader);
                    EndReaderSubItem(token, reader);
                    elements.Add(element);
                }
                while (TryReadFieldHeader2(reader, fieldNumber));

                if (original != elements)
                {
                    ((VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate)value).OrderByElements = elements;
                }

                continue;
            }

            if (num == 2)
            {
                if (value == null)
                {
                    VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate created = (VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate)CreateUninitializedObject(GetTypeFromHandle(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate).TypeHandle));
                    NoteReaderObject(created, reader);
                    value = created;
                }

                bool isCoalesce = ReadBoolean2(reader);
                ((VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate)value).IsCoalesce = isCoalesce;
                continue;
            }

            if (value == null)
            {
                VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate created = (VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate)CreateUninitializedObject(GetTypeFromHandle(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate).TypeHandle));
                ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
                value = created;
            }

            ((ProtoBuf.ProtoReader)reader).SkipField();
        }

        if (value == null)
        {
            VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate created = (VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate)CreateUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate));
            ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
            value = created;
        }

        return (VelnoLin.Data.Dto.Protobuf.Contracts.OrderBySurrogate)value;
    }

    /// <summary>
    /// Writes fields in the order 1 to 5. Only fields 1, 3 and 5 can be absent: a null list or a
    /// null sort order writes nothing for that field.
    /// </summary>
    private static void WriteQueryList2(object value, object writer)
    {
        if (value.GetType() != GetTypeFromHandle(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryListSurrogate).TypeHandle))
        {
            ThrowUnexpectedSubtype(GetTypeFromHandle(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryListSurrogate).TypeHandle), value.GetType());
        }

        VelnoLin.Data.Dto.Protobuf.Contracts.QueryListSurrogate inst = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryListSurrogate)value;

        System.Collections.Generic.List<VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate> queryElements = inst.QueryElements;
        if (queryElements != null)
        {
            foreach (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate elem in queryElements)
            {
                WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
                ProtoBuf.SubItemToken token = StartWriterSubItem(elem, writer);
                ForwardWriteOrderBySurrogate(elem, writer);
                global::ProtoBuf.ProtoWriter.EndSubItem(token, (ProtoBuf.ProtoWriter)writer);
            }
        }

        // The Guid is always written, so an empty Guid still takes up field 2.
        System.Guid guid = inst.Guid;
        WriteFieldHeader(2, global::ProtoBuf.WireType.String, writer);
        WriteGuid(guid, writer);

        System.Collections.Generic.List<VelnoLin.Data.Dto.Protobuf.Contracts.QueryListSurrogate> subQueryLists = inst.SubQueryLists;
        if (subQueryLists != null)
        {
            foreach (VelnoLin.Data.Dto.Protobuf.Contracts.QueryListSurrogate elem in subQueryLists)
            {
                WriteFieldHeader(3, global::ProtoBuf.WireType.String, writer);
                ProtoBuf.SubItemToken token = StartWriterSubItem(elem, writer);
                // Sub-lists are written by recursion, one stack frame per nesting level, so very
                // deep nesting uses a matching depth of stack.
                WriteQueryList2(elem, writer);
                global::ProtoBuf.ProtoWriter.EndSubItem(token, (ProtoBuf.ProtoWriter)writer);
            }
        }

        VelnoLin.Tools.Extensions.Query.QueryListType queryListType = inst.QueryListType;
        // The enum goes out as fixed wire numbers: Query as 1, OrQuery as 2, NotQuery as 3. A
        // reader must map the same numbers back, and reordering the enum members must not change
        // them.
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, (ProtoBuf.ProtoWriter)writer);
        switch (queryListType)
        {
            case VelnoLin.Tools.Extensions.Query.QueryListType.Query:
            {
                WriteInt32(1, writer);
                break;
            }

            case VelnoLin.Tools.Extensions.Query.QueryListType.OrQuery:
            {
                WriteInt32(2, writer);
                break;
            }

            case VelnoLin.Tools.Extensions.Query.QueryListType.NotQuery:
            {
                WriteInt32(3, writer);
                break;
            }

            // Any other QueryListType value throws, after field 4's header has already been
            // written.
            default:
            {
                global::ProtoBuf.ProtoWriter.ThrowEnumException((ProtoBuf.ProtoWriter)writer, queryListType);
                break;
            }
        }

        // The sort order is optional. When present, it is nested in field 5 with the same layout
        // that WriteOrderBy2 produces.
        object orderBy = GetQueryOrderBy(value);
        if (orderBy != null)
        {
            WriteFieldHeader(5, global::ProtoBuf.WireType.String, writer);
            ProtoBuf.SubItemToken token = StartWriterSubItem(orderBy, writer);
            WriteOrderBy2(orderBy, writer);
            EndWriterSubItem(token, writer);
        }
    }
}
