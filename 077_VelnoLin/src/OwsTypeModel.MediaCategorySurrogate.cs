using System;
using ProtoBuf;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : TypeModel
{
    /// <summary>
    /// Serializes one entry as field 1 for Key, field 2 for Operator and field 3 for the media
    /// category, in that order.
    /// </summary>
    private static void Write(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Extensions.Media.MediaCategory> o, object output)
    {
        var writer = (ProtoWriter)output;
        // Only the exact closed generic type is accepted; a derived type throws, because this
        // writer emits just the three fields it knows about.
        if (o.GetType() != typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Extensions.Media.MediaCategory>))
            ThrowUnexpectedSubtype(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Extensions.Media.MediaCategory>), o.GetType());
        // A null Key writes no field 1 at all; on read an absent field 1 leaves Key as the
        // instance already holds it, which for a new instance is the uninitialized default.
        var key = o.Key;
        if (key != null)
        {
            ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
            ProtoWriter.WriteString(key, writer);
        }
        var queryOperator = o.Operator;
        // Operator and Value are always written, even for the enum default, so a reader never has
        // to infer them from a missing field.
        ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
        // The wire numbers 1 to 10 are fixed by this table, not by the enum's own numeric values,
        // so reordering or renumbering the enum does not change the format; the Read switch must
        // stay its exact inverse.
        switch (queryOperator)
        {
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals:
                ProtoWriter.WriteInt32(1, writer);
                break;
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains:
                ProtoWriter.WriteInt32(2, writer);
                break;
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.RegEx:
                ProtoWriter.WriteInt32(3, writer);
                break;
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan:
                ProtoWriter.WriteInt32(4, writer);
                break;
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan:
                ProtoWriter.WriteInt32(5, writer);
                break;
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanEquals:
                ProtoWriter.WriteInt32(6, writer);
                break;
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanEquals:
                ProtoWriter.WriteInt32(7, writer);
                break;
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.DoesNotEqual:
                ProtoWriter.WriteInt32(8, writer);
                break;
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.DoesNotContain:
                ProtoWriter.WriteInt32(9, writer);
                break;
            case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.DoesNotRegEx:
                ProtoWriter.WriteInt32(10, writer);
                break;
            default:
                // Any operator value outside the table, including an undefined cast value, throws
                // instead of writing an unreadable number.
                ProtoWriter.ThrowEnumException(writer, queryOperator);
                break;
        }

        var category = o.Value;
        ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
        // Category wire numbers 1 to 17 are likewise fixed here; a new enum member needs a new
        // unused number added to both Write and Read, and existing numbers must never be reused.
        switch (category)
        {
            case VelnoLin.Tools.Extensions.Media.MediaCategory.Unknown:
                ProtoWriter.WriteInt32(1, writer);
                break;
            case VelnoLin.Tools.Extensions.Media.MediaCategory.App:
                ProtoWriter.WriteInt32(2, writer);
                break;
            case VelnoLin.Tools.Extensions.Media.MediaCategory.Archive:
                ProtoWriter.WriteInt32(3, writer);
                break;
            case VelnoLin.Tools.Extensions.Media.MediaCategory.AV:
                ProtoWriter.WriteInt32(4, writer);
                break;
            case VelnoLin.Tools.Extensions.Media.MediaCategory.Diagram:
                ProtoWriter.WriteInt32(5, writer);
                break;
            case VelnoLin.Tools.Extensions.Media.MediaCategory.Image:
                ProtoWriter.WriteInt32(6, writer);
                break;
            case VelnoLin.Tools.Extensions.Media.MediaCategory.Folder:
                ProtoWriter.WriteInt32(7, writer);
                break;
            case VelnoLin.Tools.Extensions.Media.MediaCategory.Map:
                ProtoWriter.WriteInt32(8, writer);
                break;
            case VelnoLin.Tools.Extensions.Media.MediaCategory.Pdf:
                ProtoWriter.WriteInt32(9, writer);
                break;
            case VelnoLin.Tools.Extensions.Media.MediaCategory.Slides:
                ProtoWriter.WriteInt32(10, writer);
                break;
            case VelnoLin.Tools.Extensions.Media.MediaCategory.Sheet:
                ProtoWriter.WriteInt32(11, writer);
                break;
            case VelnoLin.Tools.Extensions.Media.MediaCategory.Site:
                ProtoWriter.WriteInt32(12, writer);
                break;
            case VelnoLin.Tools.Extensions.Media.MediaCategory.Site2:
                ProtoWriter.WriteInt32(13, writer);
                break;
            case VelnoLin.Tools.Extensions.Media.MediaCategory.Text:
                ProtoWriter.WriteInt32(14, writer);
                break;
            case VelnoLin.Tools.Extensions.Media.MediaCategory.Vector:
                ProtoWriter.WriteInt32(15, writer);
                break;
            case VelnoLin.Tools.Extensions.Media.MediaCategory.Video:
                ProtoWriter.WriteInt32(16, writer);
                break;
            case VelnoLin.Tools.Extensions.Media.MediaCategory.Web:
                ProtoWriter.WriteInt32(17, writer);
                break;
            default:
                // An unmapped category throws, so a message with an unknown category is never
                // written.
                ProtoWriter.ThrowEnumException(writer, category);
                break;
        }

    }

    /// <summary>
    /// Deserializes one entry; o may be null, in which case a new instance is made, otherwise
    /// fields are merged into o.
    /// </summary>
    private static VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Extensions.Media.MediaCategory> Read(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Extensions.Media.MediaCategory> o, object input)
    {
        var reader = (ProtoReader)input;
        // These locals start as the enum default, but the default branches throw, so a decoded
        // Operator or Value is only ever set from a mapped wire value.
        VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator = default;
        VelnoLin.Tools.Extensions.Media.MediaCategory category = default;
        int field;
        // Reads fields until the header loop returns 0, which marks the end of this message;
        // fields may arrive in any order, and a repeated field overwrites the earlier value.
        while ((field = reader.ReadFieldHeader()) > 0)
            switch (field)
            {
                case 1:
                    // The instance is created lazily on the first field, so a caller-supplied o is
                    // updated in place rather than replaced.
                    if (o == null)
                        ProtoReader.NoteObject(o = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Extensions.Media.MediaCategory>)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Extensions.Media.MediaCategory>)), reader);
                    // ReadString yields the field's text; an empty string is stored as is, since
                    // only null is skipped.
                    string key = reader.ReadString();
                    if (key != null)
                        o.Key = key;
                    continue;
                case 2:
                    if (o == null)
                        ProtoReader.NoteObject(o = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Extensions.Media.MediaCategory>)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Extensions.Media.MediaCategory>)), reader);
                    int operatorValue = reader.ReadInt32();
                    switch (operatorValue)
                    {
                        case 1:
                            queryOperator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals;
                            break;
                        case 2:
                            queryOperator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains;
                            break;
                        case 3:
                            queryOperator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.RegEx;
                            break;
                        case 4:
                            queryOperator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan;
                            break;
                        case 5:
                            queryOperator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan;
                            break;
                        case 6:
                            queryOperator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanEquals;
                            break;
                        case 7:
                            queryOperator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanEquals;
                            break;
                        case 8:
                            queryOperator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.DoesNotEqual;
                            break;
                        case 9:
                            queryOperator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.DoesNotContain;
                            break;
                        case 10:
                            queryOperator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.DoesNotRegEx;
                            break;
                        default:
                            // Wire value 0 or anything above 10 throws, for example an operator
                            // written by a newer table with 11 entries.
                            reader.ThrowEnumException(typeof(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), operatorValue);
                            break;
                    }
                    // The operator is assigned only after a valid mapping, so a throw leaves the
                    // previous Operator untouched.
                    o.Operator = queryOperator;
                    continue;
                case 3:
                    if (o == null)
                        ProtoReader.NoteObject(o = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Extensions.Media.MediaCategory>)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Extensions.Media.MediaCategory>)), reader);
                    int categoryValue = reader.ReadInt32();
                    switch (categoryValue)
                    {
                        case 1:
                            category = VelnoLin.Tools.Extensions.Media.MediaCategory.Unknown;
                            break;
                        case 2:
                            category = VelnoLin.Tools.Extensions.Media.MediaCategory.App;
                            break;
                        case 3:
                            category = VelnoLin.Tools.Extensions.Media.MediaCategory.Archive;
                            break;
                        case 4:
                            category = VelnoLin.Tools.Extensions.Media.MediaCategory.AV;
                            break;
                        case 5:
                            category = VelnoLin.Tools.Extensions.Media.MediaCategory.Diagram;
                            break;
                        case 6:
                            category = VelnoLin.Tools.Extensions.Media.MediaCategory.Image;
                            break;
                        case 7:
                            category = VelnoLin.Tools.Extensions.Media.MediaCategory.Folder;
                            break;
                        case 8:
                            category = VelnoLin.Tools.Extensions.Media.MediaCategory.Map;
                            break;
                        case 9:
                            category = VelnoLin.Tools.Extensions.Media.MediaCategory.Pdf;
                            break;
                        case 10:
                            category = VelnoLin.Tools.Extensions.Media.MediaCategory.Slides;
                            break;
                        case 11:
                            category = VelnoLin.Tools.Extensions.Media.MediaCategory.Sheet;
                            break;
                        case 12:
                            category = VelnoLin.Tools.Extensions.Media.MediaCategory.Site;
                            break;
                        case 13:
                            category = VelnoLin.Tools.Extensions.Media.MediaCategory.Site2;
                            break;
                        case 14:
                            category = VelnoLin.Tools.Extensions.Media.MediaCategory.Text;
                            break;
                        case 15:
                            category = VelnoLin.Tools.Extensions.Media.MediaCategory.Vector;
                            break;
                        case 16:
                            category = VelnoLin.Tools.Extensions.Media.MediaCategory.Video;
                            break;
                        case 17:
                            category = VelnoLin.Tools.Extensions.Media.MediaCategory.Web;
                            break;
                        default:
                            // Category values outside 1 to 17 throw; for example wire value 18
                            // fails here rather than producing an undefined enum.
                            reader.ThrowEnumException(typeof(VelnoLin.Tools.Extensions.Media.MediaCategory), categoryValue);
                            break;
                    }
                    o.Value = category;
                    continue;
                default:
                    // Unknown field numbers are skipped, not rejected, so a message with extra
                    // fields still decodes; the object is created first so the skipped field still
                    // counts as content.
                    if (o == null)
                        ProtoReader.NoteObject(o = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Extensions.Media.MediaCategory>)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Extensions.Media.MediaCategory>)), reader);
                    reader.SkipField();
                    continue;
            }
        // An empty message still yields a new, uninitialized instance with Key, Operator and Value
        // left at their defaults, rather than null.
        if (o == null)
            ProtoReader.NoteObject(o = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Extensions.Media.MediaCategory>)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Extensions.Media.MediaCategory>)), reader);
        return o;
    }
}
