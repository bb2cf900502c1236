namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : global::ProtoBuf.Meta.TypeModel  {

    private static void Write(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool>> o, global::ProtoBuf.ProtoWriter @as) {
        // Only this exact closed type is written; a derived instance throws rather than losing its
        // extra members.
        if (o.GetType() != typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool>>)) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool>>), o.GetType());
        var tmp0 = o.Key;
        // A null key writes no field at all; the reader then leaves Key as it was, which is null
        // for a fresh object. An empty string is still written.
        if (tmp0 != default(string)) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, @as);
            global::ProtoBuf.ProtoWriter.WriteString(tmp0, @as);
        }
        var tmp1 = o.Operator;
        // The operator field is written even when it holds the default value, so the reader always
        // sees field 2 for objects from this writer.
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, @as);
        switch (tmp1) {
            // The operator is written as its underlying value plus one, so a value of 0 goes out
            // as 1 and the reader must subtract the same one. Both sides have to change together,
            // or every operator is decoded as its neighbour.
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals + 1, @as); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterOrEquals: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterOrEquals + 1, @as); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan + 1, @as); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In + 1, @as); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessOrEquals: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessOrEquals + 1, @as); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan + 1, @as); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotBetween: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotBetween + 1, @as); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEquals: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEquals + 1, @as); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn + 1, @as); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Unset: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Unset + 1, @as); break;
            // Any operator outside the ten listed members throws here, so a value cast from an
            // unlisted integer cannot be serialized.
            default: global::ProtoBuf.ProtoWriter.ThrowEnumException(@as, tmp1); break;
        }
        var tmp2 = o.Value;
        // A null list writes nothing, and an empty list also writes nothing, so both read back as
        // an absent Value rather than an empty list.
        if (tmp2 != default(global::System.Collections.Generic.List<bool>)) {
            #pragma warning disable CS8073
            global::System.Collections.Generic.List<bool> tmp3 = tmp2;
            var tmp4Count = tmp3.Count;
            for(var tmp4Index = 0; tmp4Index < tmp4Count; ++tmp4Index)
            {
                bool tmp4Item = tmp3[tmp4Index];
                // Each element gets its own field 3 header, one per value, rather than a single
                // packed block; the reader accepts both forms.
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, @as);
                global::ProtoBuf.ProtoWriter.WriteBoolean(tmp4Item, @as);
            }
            #pragma warning restore CS8073
        }
    }
    /// <summary>
    /// Merges fields into o, creating o without running a constructor when it is null. Fields may
    /// arrive in any order and repeated field 3 entries append to the same list.
    /// </summary>
    private static global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool>> Read(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool>> o, global::ProtoBuf.ProtoReader @as) {
        // The operator stays at the default value 0 unless field 2 is present.
        global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator tmp1 = default(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);
        int tmpFieldNumber;
        while ((tmpFieldNumber = @as.ReadFieldHeader()) > 0) { switch (tmpFieldNumber) {
            case 1:
                // Each branch creates the object on first need and registers it with the reader,
                // so it exists before any value is stored into it.
                if (o is null) global::ProtoBuf.ProtoReader.NoteObject(o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool>>)), @as);
                var tmp0 = @as.ReadString();
                // A null string leaves the current Key untouched.
                if (tmp0 is not null) o.Key = tmp0;
                break;
            case 2:
                if (o is null) global::ProtoBuf.ProtoReader.NoteObject(o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool>>)), @as);
                int tmp2 = @as.ReadInt32();
                switch ((int)tmp2) {
                    // Wire values are shifted up by one, so wire 1 maps back to QueryOperator 0
                    // and wire 10 to 9; any other number, including 0, throws instead of producing
                    // an unknown operator.
                    case 1: tmp1 = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)0; break;
                    case 2: tmp1 = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)1; break;
                    case 3: tmp1 = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)2; break;
                    case 4: tmp1 = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)3; break;
                    case 5: tmp1 = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)4; break;
                    case 6: tmp1 = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)5; break;
                    case 7: tmp1 = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)6; break;
                    case 8: tmp1 = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)7; break;
                    case 9: tmp1 = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)8; break;
                    case 10: tmp1 = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)9; break;
                    default: @as.ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), tmp2); break;
                }
                // When field 2 appears more than once, the last value wins.
                o.Operator = tmp1;
                break;
            case 3:
                if (o is null) global::ProtoBuf.ProtoReader.NoteObject(o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool>>)), @as);
                #pragma warning disable CS8073, CS0252, CS0253
                global::System.Collections.Generic.List<bool> tmp3 = o.Value, tmp4 = tmp3;
                // Values are appended to the existing list when there is one, so reading into an
                // object that already holds values extends it rather than replacing it.
                if (tmp3 is null) {tmp3 = new global::System.Collections.Generic.List<bool>();}
                // A non-length-delimited wire type means unpacked entries: the loop keeps reading
                // as long as the next header is the same field number. A length-delimited type
                // means a packed block, read until the block ends.
                if (@as.WireType != global::ProtoBuf.WireType.String) {
                    int fieldNumber = @as.FieldNumber;
                    do { tmp3.Add(@as.ReadBoolean()); } while (@as.TryReadFieldHeader(fieldNumber));
                } else {
                    var tok = global::ProtoBuf.ProtoReader.StartSubItem(@as);
                    while (global::ProtoBuf.ProtoReader.HasSubValue(global::ProtoBuf.WireType.Variant, @as)) { tmp3.Add(@as.ReadBoolean()); }; global::ProtoBuf.ProtoReader.EndSubItem(tok, @as);
                }
                // If the list was the one already on the object, there is nothing to assign back;
                // only a newly created list is stored into Value.
                tmp4 = ((object)tmp4 == (object)tmp3) ? null : tmp3;
                #pragma warning restore CS8073, CS0252, CS0253
                if (tmp4 is not null) o.Value = tmp4;
                break;
            default:
                if (o is null) global::ProtoBuf.ProtoReader.NoteObject(o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool>>)), @as);
                // Unknown fields are skipped so that newer messages with extra fields still read.
                @as.SkipField();
                break;
        }}
        // An empty message still produces a new object rather than null.
        if (o is null) global::ProtoBuf.ProtoReader.NoteObject(o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool>>)), @as);
        return o;
    }
    /// <summary>
    /// Same layout as the List&lt;bool&gt; writer, with field 3 taking one entry per element.
    /// </summary>
    private static void Write(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool?>> o, global::ProtoBuf.ProtoWriter @as) {
        if (o.GetType() != typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool?>>)) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool?>>), o.GetType());
        var tmp0 = o.Key;
        if (tmp0 != default(string)) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, @as);
            global::ProtoBuf.ProtoWriter.WriteString(tmp0, @as);
        }
        var tmp1 = o.Operator;
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, @as);
        switch (tmp1) {
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals + 1, @as); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterOrEquals: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterOrEquals + 1, @as); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan + 1, @as); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In + 1, @as); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessOrEquals: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessOrEquals + 1, @as); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan + 1, @as); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotBetween: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotBetween + 1, @as); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEquals: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEquals + 1, @as); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn + 1, @as); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Unset: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Unset + 1, @as); break;
            default: global::ProtoBuf.ProtoWriter.ThrowEnumException(@as, tmp1); break;
        }
        var tmp2 = o.Value;
        if (tmp2 != default(global::System.Collections.Generic.List<bool?>)) {
            global::System.Collections.Generic.List<bool?> tmp3 = tmp2;
            using(var tmp4 = ((global::System.Collections.Generic.IEnumerable<bool?>)tmp3).GetEnumerator()) while(tmp4.MoveNext()) {
                // A null element in the list makes this cast throw, so a List<bool?> holding null
                // cannot be written; every element is written as a plain bool.
                bool tmp5 = (bool)tmp4.Current;
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, @as);
                global::ProtoBuf.ProtoWriter.WriteBoolean(tmp5, @as);
            }
        }
    }
    /// <summary>
    /// Same as the List&lt;bool&gt; reader; each value read is stored as a non-null bool?.
    /// </summary>
    private static global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool?>> Read(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool?>> o, global::ProtoBuf.ProtoReader @as) {
        global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator tmp1 = default(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);
        int tmpFieldNumber;
        while ((tmpFieldNumber = @as.ReadFieldHeader()) > 0) { switch (tmpFieldNumber) {
            case 1:
                if (o is null) global::ProtoBuf.ProtoReader.NoteObject(o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool?>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool?>>)), @as);
                var tmp0 = @as.ReadString();
                if (tmp0 is not null) o.Key = tmp0;
                break;
            case 2:
                if (o is null) global::ProtoBuf.ProtoReader.NoteObject(o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool?>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool?>>)), @as);
                int tmp2 = @as.ReadInt32();
                switch ((int)tmp2) {
                    case 1: tmp1 = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)0; break;
                    case 2: tmp1 = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)1; break;
                    case 3: tmp1 = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)2; break;
                    case 4: tmp1 = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)3; break;
                    case 5: tmp1 = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)4; break;
                    case 6: tmp1 = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)5; break;
                    case 7: tmp1 = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)6; break;
                    case 8: tmp1 = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)7; break;
                    case 9: tmp1 = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)8; break;
                    case 10: tmp1 = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)9; break;
                    default: @as.ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), tmp2); break;
                }
                o.Operator = tmp1;
                break;
            case 3:
                if (o is null) global::ProtoBuf.ProtoReader.NoteObject(o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool?>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool?>>)), @as);
                // Existing entries are kept and new ones appended, as in the List<bool> reader.
                global::System.Collections.Generic.List<bool?> tmp3 = o.Value, tmp4 = tmp3;
                if (tmp3 is null) {tmp3 = new global::System.Collections.Generic.List<bool?>();}
                if (@as.WireType != global::ProtoBuf.WireType.String) {
                    int fieldNumber = @as.FieldNumber;
                    do { tmp3.Add(@as.ReadBoolean()); } while (@as.TryReadFieldHeader(fieldNumber));
                } else {
                    var tok = global::ProtoBuf.ProtoReader.StartSubItem(@as);
                    while (global::ProtoBuf.ProtoReader.HasSubValue(global::ProtoBuf.WireType.Variant, @as)) { tmp3.Add(@as.ReadBoolean()); }; global::ProtoBuf.ProtoReader.EndSubItem(tok, @as);
                }
                tmp4 = ((object)tmp4 == (object)tmp3) ? null : tmp3;
                if (tmp4 is not null) o.Value = tmp4;
                break;
            default:
                if (o is null) global::ProtoBuf.ProtoReader.NoteObject(o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool?>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool?>>)), @as);
                @as.SkipField();
                break;
        }}
        // Ensures a message with no fields still returns an instance.
        if (o is null) global::ProtoBuf.ProtoReader.NoteObject(o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool?>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<bool?>>)), @as);
        return o;
    }
    /// <summary>
    /// Same key and operator fields as the other writers; each byte goes into its own field 3 entry
    /// as a varint.
    /// </summary>
    private static void Write(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<byte>> o, global::ProtoBuf.ProtoWriter @as) {
        if (o.GetType() != typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<byte>>)) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<byte>>), o.GetType());
        var tmp0 = o.Key;
        if (tmp0 != default(string)) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, @as);
            global::ProtoBuf.ProtoWriter.WriteString(tmp0, @as);
        }
        var tmp1 = o.Operator;
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, @as);
        switch (tmp1) {
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals + 1, @as); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterOrEquals: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterOrEquals + 1, @as); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan + 1, @as); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In + 1, @as); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessOrEquals: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessOrEquals + 1, @as); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan + 1, @as); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotBetween: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotBetween + 1, @as); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEquals: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEquals + 1, @as); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotIn + 1, @as); break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Unset: global::ProtoBuf.ProtoWriter.WriteInt32((int)global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Unset + 1, @as); break;
            default: global::ProtoBuf.ProtoWriter.ThrowEnumException(@as, tmp1); break;
        }
        var tmp2 = o.Value;
        // Null and empty lists both write no field 3 entries.
        if (tmp2 != default(global::System.Collections.Generic.List<byte>)) {
            global::System.Collections.Generic.List<byte> tmp3 = tmp2;
            using(var tmp4 = tmp3.GetEnumerator()) while(tmp4.MoveNext()) {
                byte tmp5 = tmp4.Current;
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, @as);
                global::ProtoBuf.ProtoWriter.WriteByte(tmp5, @as);
            }
        }
    }
}
