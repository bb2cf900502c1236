using VelnoLin.Tools.Extensions.Query.Contracts;
using ProtoBuf;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : TypeModel
{
    /// <summary>
    /// Every operator is written one higher than its enum value, e.g. (QueryOperator)0 goes out as
    /// 1 and (QueryOperator)9 as 10; Read relies on this offset.
    /// </summary>
    private static void Write(QueryOperator value, object writer)
    {
        // The field header goes out before the value is checked, so an undefined operator throws
        // after the header is already in the stream.
        ProtoWriter.WriteFieldHeader(1, WireType.Variant, (ProtoWriter)writer);
        switch (value)
        {
            case (QueryOperator)0:
                ProtoWriter.WriteInt32(1, (ProtoWriter)writer);
                break;
            case (QueryOperator)1:
                ProtoWriter.WriteInt32(2, (ProtoWriter)writer);
                break;
            case (QueryOperator)2:
                WriteInt32(3, writer);
                break;
            case (QueryOperator)3:
                WriteInt32(4, writer);
                break;
            case (QueryOperator)4:
                WriteInt32(5, writer);
                break;
            case (QueryOperator)5:
                WriteInt32(6, writer);
                break;
            case (QueryOperator)6:
                WriteInt32(7, writer);
                break;
            case (QueryOperator)7:
                ProtoWriter.WriteInt32(8, (ProtoWriter)writer);
                break;
            case (QueryOperator)8:
                WriteInt32(9, writer);
                break;
            case (QueryOperator)9:
                ProtoWriter.WriteInt32(10, (ProtoWriter)writer);
                break;
            default:
                ThrowEnumWriteException(writer, value);
                break;
        }
    }

    /// <summary>
    /// Inverse of Write: a wire value n maps back to enum value n - 1, so a round trip of
    /// (QueryOperator)4 is 5 on the wire and 4 again after reading.
    /// </summary>
    private static QueryOperator Read(QueryOperator value, object reader)
    {
        int wireValue = ((ProtoReader)reader).ReadInt32();
        // Only returned when the wire value matched a case; the default branch throws instead of
        // falling back to this.
        QueryOperator result = default(QueryOperator);
        switch (wireValue)
        {
            case 1:
                result = (QueryOperator)0;
                break;
            case 2:
                result = (QueryOperator)1;
                break;
            case 3:
                result = (QueryOperator)2;
                break;
            case 4:
                result = (QueryOperator)3;
                break;
            case 5:
                result = (QueryOperator)4;
                break;
            case 6:
                result = (QueryOperator)5;
                break;
            case 7:
                result = (QueryOperator)6;
                break;
            case 8:
                result = (QueryOperator)7;
                break;
            case 9:
                result = (QueryOperator)8;
                break;
            case 10:
                result = (QueryOperator)9;
                break;
            default:
                ((ProtoReader)reader).ThrowEnumException(GetTypeFromHandle(typeof(QueryOperator).TypeHandle), wireValue);
                break;
        }
        return result;
    }
}
