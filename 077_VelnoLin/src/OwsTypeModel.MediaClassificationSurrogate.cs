namespace VelnoLin.Data.Serialization.Protobuf;

#pragma warning disable CS1591, CS0612, CS3021, IDE1006
public sealed partial class OwsTypeModel : global::ProtoBuf.Meta.TypeModel
{
    /// <summary>
    /// Reads one classification code from the reader, which must be usable by ReadInt322; the
    /// incoming value o is never used, so the result depends only on the wire.
    /// </summary>
    private static global::VelnoLin.Tools.Extensions.Media.MediaClassification Read(global::VelnoLin.Tools.Extensions.Media.MediaClassification o, object reader)
    {
        int wireValue = ReadInt322(reader);
        // Only wire values 1 through 35 are accepted; 0, negatives and anything above 35 fall
        // through to the exception, so a classification added to the enum needs this bound raised
        // alongside a new case in Write.
        if (wireValue >= 1 && wireValue <= 35)
        {
            // The wire value is one higher than the enum value, so wire 1 reads as classification
            // 0 and wire 35 as classification 34; this must mirror the +1 mapping in the
            // classification switch of Write.
            return (global::VelnoLin.Tools.Extensions.Media.MediaClassification)(wireValue - 1);
        }
        ThrowReaderEnumException(reader, typeof(global::VelnoLin.Tools.Extensions.Media.MediaClassification), wireValue);
        // This return is only reached if ThrowReaderEnumException returns without throwing; it
        // satisfies the compiler's need for a value on every path.
        return default(global::VelnoLin.Tools.Extensions.Media.MediaClassification);
    }

    /// <summary>
    /// Writes a query element on a classification field as three protobuf fields: key as field 1,
    /// operator as field 2 and classification as field 3, in that order.
    /// </summary>
    private static void Write(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::VelnoLin.Tools.Extensions.Media.MediaClassification> o, object writer)
    {
        global::ProtoBuf.ProtoWriter protoWriter = (global::ProtoBuf.ProtoWriter)writer;
        // Only the exact surrogate type is written; a subclass would carry members this method
        // does not emit, so it is rejected instead of being written without them.
        if (((object)o).GetType() != typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::VelnoLin.Tools.Extensions.Media.MediaClassification>))
        {
            global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::VelnoLin.Tools.Extensions.Media.MediaClassification>), ((object)o).GetType());
        }
        string key = o.Key;
        // A null key writes no field 1 at all, so the reader sees an absent key and cannot tell it
        // apart from one never set; an empty string is still written.
        if (key != null)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, protoWriter);
            global::ProtoBuf.ProtoWriter.WriteString(key, protoWriter);
        }
        global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator = o.Operator;
        // The header is written before the value is checked, so an unmapped operator throws with a
        // field header already on the stream and no value after it.
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, protoWriter);
        switch (queryOperator)
        {
            // Any operator outside 0 through 9 throws here rather than being written as a raw
            // number.
            default:
                global::ProtoBuf.ProtoWriter.ThrowEnumException(protoWriter, (object)queryOperator);
                break;
            // Operators go out as their enum value plus one, for example operator 3 is written as
            // 4, keeping 0 off the wire for every operator.
            case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)0:
                global::ProtoBuf.ProtoWriter.WriteInt32(1, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)1:
                global::ProtoBuf.ProtoWriter.WriteInt32(2, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)2:
                global::ProtoBuf.ProtoWriter.WriteInt32(3, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)3:
                global::ProtoBuf.ProtoWriter.WriteInt32(4, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)4:
                global::ProtoBuf.ProtoWriter.WriteInt32(5, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)5:
                global::ProtoBuf.ProtoWriter.WriteInt32(6, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)6:
                global::ProtoBuf.ProtoWriter.WriteInt32(7, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)7:
                global::ProtoBuf.ProtoWriter.WriteInt32(8, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)8:
                global::ProtoBuf.ProtoWriter.WriteInt32(9, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)9:
                global::ProtoBuf.ProtoWriter.WriteInt32(10, protoWriter);
                break;
        }
        global::VelnoLin.Tools.Extensions.Media.MediaClassification value = o.Value;
        // As with the operator, this header goes out before the switch, so a bad classification
        // leaves field 3 started but unfinished when ThrowEnumException is raised.
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, protoWriter);
        switch (value)
        {
            // Classifications outside 0 through 34 cannot be written, which matches the 1 to 35
            // range Read accepts.
            default:
                global::ProtoBuf.ProtoWriter.ThrowEnumException(protoWriter, (object)value);
                break;
            // Each classification is written as its value plus one, for example 34 becomes 35;
            // Read subtracts the one again, so both sides must change together.
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)0:
                global::ProtoBuf.ProtoWriter.WriteInt32(1, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)1:
                global::ProtoBuf.ProtoWriter.WriteInt32(2, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)2:
                global::ProtoBuf.ProtoWriter.WriteInt32(3, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)3:
                global::ProtoBuf.ProtoWriter.WriteInt32(4, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)4:
                global::ProtoBuf.ProtoWriter.WriteInt32(5, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)5:
                global::ProtoBuf.ProtoWriter.WriteInt32(6, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)6:
                global::ProtoBuf.ProtoWriter.WriteInt32(7, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)7:
                global::ProtoBuf.ProtoWriter.WriteInt32(8, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)8:
                global::ProtoBuf.ProtoWriter.WriteInt32(9, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)9:
                global::ProtoBuf.ProtoWriter.WriteInt32(10, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)10:
                global::ProtoBuf.ProtoWriter.WriteInt32(11, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)11:
                global::ProtoBuf.ProtoWriter.WriteInt32(12, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)12:
                global::ProtoBuf.ProtoWriter.WriteInt32(13, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)13:
                global::ProtoBuf.ProtoWriter.WriteInt32(14, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)14:
                global::ProtoBuf.ProtoWriter.WriteInt32(15, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)15:
                global::ProtoBuf.ProtoWriter.WriteInt32(16, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)16:
                global::ProtoBuf.ProtoWriter.WriteInt32(17, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)17:
                global::ProtoBuf.ProtoWriter.WriteInt32(18, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)18:
                global::ProtoBuf.ProtoWriter.WriteInt32(19, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)19:
                global::ProtoBuf.ProtoWriter.WriteInt32(20, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)20:
                global::ProtoBuf.ProtoWriter.WriteInt32(21, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)21:
                global::ProtoBuf.ProtoWriter.WriteInt32(22, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)22:
                global::ProtoBuf.ProtoWriter.WriteInt32(23, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)23:
                global::ProtoBuf.ProtoWriter.WriteInt32(24, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)24:
                global::ProtoBuf.ProtoWriter.WriteInt32(25, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)25:
                global::ProtoBuf.ProtoWriter.WriteInt32(26, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)26:
                global::ProtoBuf.ProtoWriter.WriteInt32(27, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)27:
                global::ProtoBuf.ProtoWriter.WriteInt32(28, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)28:
                global::ProtoBuf.ProtoWriter.WriteInt32(29, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)29:
                global::ProtoBuf.ProtoWriter.WriteInt32(30, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)30:
                global::ProtoBuf.ProtoWriter.WriteInt32(31, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)31:
                global::ProtoBuf.ProtoWriter.WriteInt32(32, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)32:
                global::ProtoBuf.ProtoWriter.WriteInt32(33, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)33:
                global::ProtoBuf.ProtoWriter.WriteInt32(34, protoWriter);
                break;
            case (global::VelnoLin.Tools.Extensions.Media.MediaClassification)34:
                global::ProtoBuf.ProtoWriter.WriteInt32(35, protoWriter);
                break;
        }
    }
}
#pragma warning restore CS1591, CS0612, CS3021, IDE1006
