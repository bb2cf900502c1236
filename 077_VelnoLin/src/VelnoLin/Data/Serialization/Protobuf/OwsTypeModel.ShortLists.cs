namespace VelnoLin.Data.Serialization.Protobuf;
#pragma warning disable
public sealed partial class OwsTypeModel : global::ProtoBuf.Meta.TypeModel
{
    /// <summary>
    /// Reads one query element whose values are nullable doubles. Field 1 is Key, field 2 is
    /// Operator and field 3 is the repeated Value, and fields may arrive in any order.
    /// </summary>
    private static global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Double?>>
     Read(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Double?>>
     o, global::ProtoBuf.ProtoReader
     source)
    {
        // This local holds the last decoded operator. It is declared outside the loop and is only
        // ever assigned from a mapped case before it is stored.
        global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator value = default;
        int fieldNumber;
        while ((fieldNumber = source.ReadFieldHeader()) > 0)
        {
            string tmp;
            switch (fieldNumber)
            {
            case 1:
                // The object is created only when the first field arrives, and
                // GetUninitializedObject skips its constructor, so no constructor logic or field
                // initialisers run. NoteObject registers the new instance with the reader before
                // any of its fields are filled.
                if (o is null)
                { o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Double?>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Double?>>)); global::ProtoBuf.ProtoReader.NoteObject(o, source); }
                tmp = source.ReadString();
                // A field 1 that is present replaces Key. A later field 1 overwrites an earlier
                // one.
                if (tmp is not null)
                {
                    o.Key = tmp;
                }
                continue;
            case 2:
                if (o is null)
                { o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Double?>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Double?>>)); global::ProtoBuf.ProtoReader.NoteObject(o, source); }
                // Only wire numbers 1 to 10 map to an operator. Any other number, including 0,
                // throws rather than being kept as an unknown value. These numbers must stay in
                // step with the mapping in the Write methods.
                int enumValue = source.ReadInt32();
                switch (enumValue)
                {
                default:
                    source.ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), enumValue); break;
                case 1:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Or; break;
                case 2:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.And; break;
                case 3:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Add; break;
                case 4:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Multiply; break;
                case 5:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains; break;
                case 6:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EqualTo; break;
                case 7:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqualTo; break;
                case 8:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan; break;
                case 9:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqualTo; break;
                case 10:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan; break;
                }
                o.Operator = value;
                continue;
            case 3:
            {
                if (o is null)
                { o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Double?>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Double?>>)); global::ProtoBuf.ProtoReader.NoteObject(o, source); }
                // A list already present on the object is reused, so an object passed in to be
                // merged into keeps its earlier elements.
                var oldVal = o.Value;
                var val = oldVal;
                if (oldVal is null)
                {
                    val = new global::System.Collections.Generic.List<System.Double?>();
                }
                // Field 3 is accepted in both encodings. A length-delimited wire type means a
                // packed block, and any other wire type means one element per field header. A
                // reader that handled only one form would fail on data written in the other.
                if (source.WireType != global::ProtoBuf.WireType.String)
                {
                    // After the first element, TryReadFieldHeader consumes further headers only
                    // while they carry this same field number. A run of field 3 entries is
                    // therefore read in one pass, and the loop stops at the first different field
                    // without consuming its header.
                    fieldNumber = source.FieldNumber;
                    do
                    { val.Add(source.ReadDouble()); }
                    while (source.TryReadFieldHeader(fieldNumber));
                }
                else
                {
                    var len = global::ProtoBuf.ProtoReader.StartSubItem(source);
                    // Each packed double takes exactly eight bytes as Fixed64, so the loop reads
                    // until the sub-item length runs out. For example, three values make a 24-byte
                    // payload.
                    while (global::ProtoBuf.ProtoReader.HasSubValue(global::ProtoBuf.WireType.Fixed64, source))
                    { val.Add(source.ReadDouble()); }
                    // EndSubItem must be passed the token from StartSubItem so the reader returns
                    // to the outer message at the right position.
                    global::ProtoBuf.ProtoReader.EndSubItem(len, source);
                }
                // The list is stored back only when this call created it. A list that already
                // existed was appended to in place, so repeated field 3 entries, and data merged
                // into an existing object, add to the list rather than replace it.
                oldVal = ReferenceEquals(oldVal, val) ? null : val; if (oldVal is not null) o.Value = oldVal;
            }
                continue; default:
                if (o is null)
                { o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Double?>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Double?>>)); global::ProtoBuf.ProtoReader.NoteObject(o, source); }
                // Unknown field numbers are skipped instead of rejected, so data that carries
                // extra fields still reads. The object is still created first, so the result is
                // never null.
                source.SkipField();
                continue;
            }
        }
        // An empty message still yields an instance. Because no constructor ran, its Key and Value
        // keep their default null, and Operator keeps its default.
        if (o is null)
        { o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Double?>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Double?>>)); global::ProtoBuf.ProtoReader.NoteObject(o, source); }
        return o;
    }
    /// <summary>
    /// Writes one query element with short values, in the order Key as field 1, Operator as field
    /// 2, then each value as a separate field 3 entry.
    /// </summary>
    private static void Write(
    global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16>>
     o, global::ProtoBuf.ProtoWriter
     dest)
    {
        // Only this exact closed generic type is accepted. A derived instance throws, because its
        // extra members would have no place in this layout.
        if (((object)o).GetType() != typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16>>))
        {
            global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16>>), ((object)o).GetType());
        }
        var tmp = o.Key;
        // A null Key writes no field 1. When reading, a missing field 1 leaves Key as it was,
        // which is null on a newly created instance.
        if (tmp is not null)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
            global::ProtoBuf.ProtoWriter.WriteString(tmp, dest);
        }
        var value = o.Operator;
        {
            // The operator is always written, even when it holds the default value. An operator
            // with no wire number throws here instead of being silently dropped. Changing any
            // number here breaks data written earlier.
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
            var __enum = value;
            switch (__enum)
            {
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Or:
                global::ProtoBuf.ProtoWriter.WriteInt32(1, dest); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.And:
                global::ProtoBuf.ProtoWriter.WriteInt32(2, dest); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Add:
                global::ProtoBuf.ProtoWriter.WriteInt32(3, dest); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Multiply:
                global::ProtoBuf.ProtoWriter.WriteInt32(4, dest); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains:
                global::ProtoBuf.ProtoWriter.WriteInt32(5, dest); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EqualTo:
                global::ProtoBuf.ProtoWriter.WriteInt32(6, dest); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqualTo:
                global::ProtoBuf.ProtoWriter.WriteInt32(7, dest); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan:
                global::ProtoBuf.ProtoWriter.WriteInt32(8, dest); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqualTo:
                global::ProtoBuf.ProtoWriter.WriteInt32(9, dest); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan:
                global::ProtoBuf.ProtoWriter.WriteInt32(10, dest); break;
            default:
                global::ProtoBuf.ProtoWriter.ThrowEnumException(dest, value); break;
            }

        }
        // A null list writes no field 3 at all, and so does an empty one. On reading, Value then
        // stays null, because the reader creates a list only when a field 3 entry arrives. An
        // empty list therefore reads back as null.
        var seq = o.Value;
        if (seq is not null)
        {
            using (var ie = seq.GetEnumerator())
            {
                while (ie.MoveNext())
                {
                    var tmp2 = ie.Current;
                    // Each element gets its own field 3 header with a varint value, which is the
                    // unpacked form. The reader accepts this form as well as the packed one.
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
                    // The element is written as a varint. The reader reads it back with ReadInt16,
                    // so a value outside the short range could not round-trip.
                    global::ProtoBuf.ProtoWriter.WriteInt16((System.Int16)tmp2, dest);
                }
            }
        }
    }
    /// <summary>
    /// Reads one query element whose values are shorts. The field numbers match the Write method
    /// above: 1 is Key, 2 is Operator and 3 is Value.
    /// </summary>
    private static global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16>> Read(
    global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16>>
     o, global::ProtoBuf.ProtoReader
     source)
    {
        global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator value = default;
        int fieldNumber;
        while ((fieldNumber = source.ReadFieldHeader()) > 0)
        {
            string tmp;
            switch (fieldNumber)
            {
            case 1:
                if (o is null)
                { o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16>>)); global::ProtoBuf.ProtoReader.NoteObject(o, source); }
                tmp = source.ReadString();
                if (tmp is not null)
                {
                    o.Key = tmp;
                }
                continue;
            case 2:
                if (o is null)
                { o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16>>)); global::ProtoBuf.ProtoReader.NoteObject(o, source); }
                // Wire numbers 1 to 10 are the only accepted operators, and anything else, 0
                // included, throws. The numbers must match the Write mapping exactly.
                int enumValue = source.ReadInt32();
                switch (enumValue)
                {
                default:
                    source.ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), enumValue); break;
                case 1:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Or; break;
                case 2:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.And; break;
                case 3:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Add; break;
                case 4:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Multiply; break;
                case 5:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains; break;
                case 6:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EqualTo; break;
                case 7:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqualTo; break;
                case 8:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan; break;
                case 9:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqualTo; break;
                case 10:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan; break;
                }
                o.Operator = value;
                continue;
            case 3:
            {
                if (o is null)
                { o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16>>)); global::ProtoBuf.ProtoReader.NoteObject(o, source); }
                // A list already present on the object is reused, so earlier elements are kept
                // when merging.
                var oldVal = o.Value;
                var val = oldVal;
                if (oldVal is null)
                {
                    val = new global::System.Collections.Generic.List<System.Int16>();
                }
                // Both packed and unpacked forms of field 3 are accepted. The writer for this type
                // emits the unpacked form, with one header per element.
                if (source.WireType != global::ProtoBuf.WireType.String)
                {
                    fieldNumber = source.FieldNumber;
                    do
                    { val.Add(source.ReadInt16()); }
                    while (source.TryReadFieldHeader(fieldNumber));
                }
                else
                {
                    var len = global::ProtoBuf.ProtoReader.StartSubItem(source);
                    // Packed shorts are varints of varying width, so the element count cannot be
                    // derived from the byte length. The loop reads until the sub-item is used up.
                    while (global::ProtoBuf.ProtoReader.HasSubValue(global::ProtoBuf.WireType.Variant, source))
                    { val.Add(source.ReadInt16()); }
                    global::ProtoBuf.ProtoReader.EndSubItem(len, source);
                }
                // The list is stored back only when this call created it. A list that already
                // existed was appended to in place, so repeated field 3 entries add to it rather
                // than replacing it.
                oldVal = ReferenceEquals(oldVal, val) ? null : val; if (oldVal is not null) o.Value = oldVal;
            }
                continue; default:
                if (o is null)
                { o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16>>)); global::ProtoBuf.ProtoReader.NoteObject(o, source); }
                // Unknown fields are skipped, and the object is still created so the method never
                // returns null.
                source.SkipField();
                continue;
            }
        }
        // An empty message still yields an uninitialised instance, with Key and Value null.
        if (o is null)
        { o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16>>)); global::ProtoBuf.ProtoReader.NoteObject(o, source); }
        return o;
    }

    /// <summary>
    /// Writes one query element with nullable short values, using the same field layout as the
    /// other Write method.
    /// </summary>
    private static void Write(
    global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16?>>
     o, global::ProtoBuf.ProtoWriter
     dest)
    {
        // Only this exact closed generic type is accepted, and a derived instance throws.
        if (((object)o).GetType() != typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16?>>))
        {
            global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16?>>), ((object)o).GetType());
        }
        var tmp = o.Key;
        // A null Key writes no field 1, so it reads back as null on a new instance.
        if (tmp is not null)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
            global::ProtoBuf.ProtoWriter.WriteString(tmp, dest);
        }
        var value = o.Operator;
        {
            // The operator is always written, and an unmapped operator throws. The wire numbers 1
            // to 10 are part of the stored format.
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
            var __enum = value;
            switch (__enum)
            {
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Or:
                global::ProtoBuf.ProtoWriter.WriteInt32(1, dest); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.And:
                global::ProtoBuf.ProtoWriter.WriteInt32(2, dest); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Add:
                global::ProtoBuf.ProtoWriter.WriteInt32(3, dest); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Multiply:
                global::ProtoBuf.ProtoWriter.WriteInt32(4, dest); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains:
                global::ProtoBuf.ProtoWriter.WriteInt32(5, dest); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EqualTo:
                global::ProtoBuf.ProtoWriter.WriteInt32(6, dest); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqualTo:
                global::ProtoBuf.ProtoWriter.WriteInt32(7, dest); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan:
                global::ProtoBuf.ProtoWriter.WriteInt32(8, dest); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqualTo:
                global::ProtoBuf.ProtoWriter.WriteInt32(9, dest); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan:
                global::ProtoBuf.ProtoWriter.WriteInt32(10, dest); break;
            default:
                global::ProtoBuf.ProtoWriter.ThrowEnumException(dest, value); break;
            }

        }
        // A null or empty list writes no field 3, and it reads back as a null Value, since the
        // reader creates a list only when a field 3 entry appears.
        var seq = o.Value;
        if (seq is not null)
        {
            using (var ie = seq.GetEnumerator())
            {
                while (ie.MoveNext())
                {
                    var tmp2 = ie.Current;
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
                    global::ProtoBuf.ProtoWriter.WriteInt16((System.Int16)tmp2, dest);
                }
            }
        }
    }
    /// <summary>
    /// Reads one query element with nullable short values. Elements are read as plain shorts, so
    /// every stored entry has a value.
    /// </summary>
    private static global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16?>> Read(
    global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16?>>
     o, global::ProtoBuf.ProtoReader
     source)
    {
        global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator value = default;
        int fieldNumber;
        while ((fieldNumber = source.ReadFieldHeader()) > 0)
        {
            string tmp;
            switch (fieldNumber)
            {
            case 1:
                if (o is null)
                { o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16?>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16?>>)); global::ProtoBuf.ProtoReader.NoteObject(o, source); }
                tmp = source.ReadString();
                if (tmp is not null)
                {
                    o.Key = tmp;
                }
                continue;
            case 2:
                if (o is null)
                { o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16?>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16?>>)); global::ProtoBuf.ProtoReader.NoteObject(o, source); }
                // Wire numbers 1 to 10 are the only accepted operators, and anything else, 0
                // included, throws. The numbers must match the Write mapping exactly.
                int enumValue = source.ReadInt32();
                switch (enumValue)
                {
                default:
                    source.ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), enumValue); break;
                case 1:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Or; break;
                case 2:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.And; break;
                case 3:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Add; break;
                case 4:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Multiply; break;
                case 5:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains; break;
                case 6:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EqualTo; break;
                case 7:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqualTo; break;
                case 8:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan; break;
                case 9:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqualTo; break;
                case 10:
                    value = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan; break;
                }
                o.Operator = value;
                continue;
            case 3:
            {
                if (o is null)
                { o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16?>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16?>>)); global::ProtoBuf.ProtoReader.NoteObject(o, source); }
                // A list already present on the object is reused, so earlier elements are kept
                // when merging.
                var oldVal = o.Value;
                var val = oldVal;
                if (oldVal is null)
                {
                    val = new global::System.Collections.Generic.List<System.Int16?>();
                }
                // Both packed and unpacked forms of field 3 are accepted. The writer for this type
                // emits the unpacked form, with one header per element.
                if (source.WireType != global::ProtoBuf.WireType.String)
                {
                    fieldNumber = source.FieldNumber;
                    // Values are read as plain shorts and stored as non-null entries, so a list
                    // read here never holds null elements.
                    do
                    { val.Add(source.ReadInt16()); }
                    while (source.TryReadFieldHeader(fieldNumber));
                }
                else
                {
                    var len = global::ProtoBuf.ProtoReader.StartSubItem(source);
                    while (global::ProtoBuf.ProtoReader.HasSubValue(global::ProtoBuf.WireType.Variant, source))
                    { val.Add(source.ReadInt16()); }
                    global::ProtoBuf.ProtoReader.EndSubItem(len, source);
                }
                // The list is stored back only when this call created it. A list that already
                // existed was appended to in place, so repeated field 3 entries add to it rather
                // than replacing it.
                oldVal = ReferenceEquals(oldVal, val) ? null : val; if (oldVal is not null) o.Value = oldVal;
            }
                continue; default:
                if (o is null)
                { o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16?>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16?>>)); global::ProtoBuf.ProtoReader.NoteObject(o, source); }
                // Unknown fields are skipped, and the object is still created so the method never
                // returns null.
                source.SkipField();
                continue;
            }
        }
        // An empty message still yields an uninitialised instance, with Key and Value null.
        if (o is null)
        { o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16?>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<System.Int16?>>)); global::ProtoBuf.ProtoReader.NoteObject(o, source); }
        return o;
    }
}
