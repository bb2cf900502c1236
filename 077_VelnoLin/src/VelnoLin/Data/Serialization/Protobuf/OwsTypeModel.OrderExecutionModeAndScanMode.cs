namespace VelnoLin.Data.Serialization.Protobuf {
    using VelnoLin.Tools.Order;
    using VelnoLin.Tools.Extensions.Query.Contracts;
    using VelnoLin.Data.Dto.Protobuf.Contracts;
    using ProtoBuf;
    using ProtoBuf.Meta;
    using System;
    
    
    public sealed partial class OwsTypeModel : ProtoBuf.Meta.TypeModel {
        
        /// <summary>
        /// Reads a bare OrderExecutionMode as its wire number. Only 1 and 2 are accepted; anything
        /// else, including 0, throws. The incoming value o is ignored, because an enum is replaced
        /// rather than merged.
        /// </summary>
        private static VelnoLin.Tools.Order.OrderExecutionMode Read(VelnoLin.Tools.Order.OrderExecutionMode o, object @as) {
            VelnoLin.Tools.Order.OrderExecutionMode result = default(VelnoLin.Tools.Order.OrderExecutionMode);
            int fieldNumber = ReadInt322(@as);
            switch (fieldNumber) {
                case 1:
                    result = VelnoLin.Tools.Order.OrderExecutionMode.AtomicWrite;
                    break;
                case 2:
                    result = VelnoLin.Tools.Order.OrderExecutionMode.TimestampUpload;
                    break;
                default:
                    ThrowReaderEnumException(@as, GetTypeFromHandle(typeof(VelnoLin.Tools.Order.OrderExecutionMode).TypeHandle), fieldNumber);
                    break;
            }
            return result;
        }
        
        /// <summary>
        /// Writes a query element whose value is an OrderExecutionMode as fields 1 (key), 2
        /// (operator) and 3 (value). Only this exact type is accepted; a subclass throws, because
        /// its extra state would be silently lost.
        /// </summary>
        private static void Write(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderExecutionMode> o, object @as) {
            if ((o.GetType() != typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderExecutionMode>))) {
                TypeModel.ThrowUnexpectedSubtype(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderExecutionMode>), o.GetType());
            }
            string tmp2 = o.Key;
            // A null key writes no field 1 at all, and on read it stays unset, so null round-trips
            // as absent rather than as an empty string.
            if ((tmp2 == null)) {
            }
            else {
                ProtoWriter.WriteFieldHeader(1, WireType.String, (ProtoWriter)@as);
                ProtoWriter.WriteString(tmp2, (ProtoWriter)@as);
            }
            VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator tmp3 = o.Operator;
            // The operator and value headers are written unconditionally, even for default enum
            // values. The header goes out before the switch, so an unknown enum value throws after
            // the header is already in the stream and leaves the writer's output incomplete.
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, (ProtoWriter)@as);
            // These wire numbers must stay identical to the read side's mapping; renumbering
            // either side alone makes stored data decode to a different operator. For example,
            // IsGreaterThan is written as 5 and read back from 5.
            switch (tmp3) {
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsEqual:
                    ProtoWriter.WriteInt32(1, (ProtoWriter)@as);
                    break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsNotEqual:
                    ProtoWriter.WriteInt32(2, (ProtoWriter)@as);
                    break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsBetweenInclusive:
                    ProtoWriter.WriteInt32(3, (ProtoWriter)@as);
                    break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsBetweenExclusive:
                    ProtoWriter.WriteInt32(4, (ProtoWriter)@as);
                    break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsGreaterThan:
                    ProtoWriter.WriteInt32(5, (ProtoWriter)@as);
                    break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsGreaterThanOrEqualTo:
                    ProtoWriter.WriteInt32(6, (ProtoWriter)@as);
                    break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsLessThan:
                    ProtoWriter.WriteInt32(7, (ProtoWriter)@as);
                    break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsLessThanOrEqualTo:
                    ProtoWriter.WriteInt32(8, (ProtoWriter)@as);
                    break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsContainedWithin:
                    ProtoWriter.WriteInt32(9, (ProtoWriter)@as);
                    break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsNotContainedWithin:
                    ProtoWriter.WriteInt32(10, (ProtoWriter)@as);
                    break;
                default:
                    ProtoWriter.ThrowEnumException((ProtoWriter)@as, tmp3);
                    break;
            }
            VelnoLin.Tools.Order.OrderExecutionMode tmp4 = o.Value;
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, (ProtoWriter)@as);
            // The value mapping is AtomicWrite to 1 and TimestampUpload to 2. Any other value,
            // including an enum value cast from an unmapped integer, throws instead of being
            // written.
            switch (tmp4) {
                case VelnoLin.Tools.Order.OrderExecutionMode.AtomicWrite:
                    ProtoWriter.WriteInt32(1, (ProtoWriter)@as);
                    break;
                case VelnoLin.Tools.Order.OrderExecutionMode.TimestampUpload:
                    ProtoWriter.WriteInt32(2, (ProtoWriter)@as);
                    break;
                default:
                    ProtoWriter.ThrowEnumException((ProtoWriter)@as, tmp4);
                    break;
            }
        }
        
        /// <summary>
        /// Reads one query element holding an OrderExecutionMode. The element is created lazily,
        /// without running a constructor, the first time any field is seen; an empty message still
        /// yields an element, created after the loop. Each fresh instance is registered with
        /// NoteObject before its fields are filled.
        /// </summary>
        private static VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderExecutionMode> Read(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderExecutionMode> o, object @as) {
            VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator tmp2 = default(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);
            VelnoLin.Tools.Order.OrderExecutionMode tmp3 = default(VelnoLin.Tools.Order.OrderExecutionMode);
            int num;
            while ((num = ((ProtoReader)@as).ReadFieldHeader()) > 0) {
                // Field 1 is the key. A null string from the reader leaves any existing key
                // untouched, so the wire form cannot clear a key that is already set.
                if ((num == 1)) {
                    if ((o == null)) {
                        VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderExecutionMode> tmp4 = ((VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderExecutionMode>)(global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderExecutionMode>))));
                        global::ProtoBuf.ProtoReader.NoteObject(tmp4, (ProtoReader)@as);
                        o = tmp4;
                    }
                    string tmp1 = ((ProtoReader)@as).ReadString();
                    if ((tmp1 != null)) {
                        o.Key = tmp1;
                    }
                    continue;
                }
                int tmp6;
                if ((num == 2)) {
                    if ((o == null)) {
                        VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderExecutionMode> tmp7 = ((VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderExecutionMode>)(global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderExecutionMode>))));
                        global::ProtoBuf.ProtoReader.NoteObject(tmp7, (ProtoReader)@as);
                        o = tmp7;
                    }
                    // Operator numbers run 1 to 10. Zero or any unknown number throws rather than
                    // being kept as a raw integer, so a message from a newer schema with extra
                    // operators fails to load here.
                    tmp6 = ((ProtoReader)@as).ReadInt32();
                    switch (tmp6) {
                        case 1:
                            tmp2 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsEqual;
                            break;
                        case 2:
                            tmp2 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsNotEqual;
                            break;
                        case 3:
                            tmp2 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsBetweenInclusive;
                            break;
                        case 4:
                            tmp2 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsBetweenExclusive;
                            break;
                        case 5:
                            tmp2 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsGreaterThan;
                            break;
                        case 6:
                            tmp2 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsGreaterThanOrEqualTo;
                            break;
                        case 7:
                            tmp2 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsLessThan;
                            break;
                        case 8:
                            tmp2 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsLessThanOrEqualTo;
                            break;
                        case 9:
                            tmp2 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsContainedWithin;
                            break;
                        case 10:
                            tmp2 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsNotContainedWithin;
                            break;
                        default:
                            ((ProtoReader)@as).ThrowEnumException(typeof(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), tmp6);
                            break;
                    }
                    // tmp2 starts as the enum default and is only assigned by a matched case, so
                    // the default can only be stored if ThrowEnumException returns.
                    o.Operator = tmp2;
                    continue;
                }
                if ((num == 3)) {
                    if ((o == null)) {
                        VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderExecutionMode> tmp9 = ((VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderExecutionMode>)(global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderExecutionMode>))));
                        global::ProtoBuf.ProtoReader.NoteObject(tmp9, (ProtoReader)@as);
                        o = tmp9;
                    }
                    // tmp6 is shared with the operator branch; it is always overwritten before the
                    // switch reads it, so field order on the wire does not matter.
                    tmp6 = ((ProtoReader)@as).ReadInt32();
                    switch (tmp6) {
                        case 1:
                            tmp3 = VelnoLin.Tools.Order.OrderExecutionMode.AtomicWrite;
                            break;
                        case 2:
                            tmp3 = VelnoLin.Tools.Order.OrderExecutionMode.TimestampUpload;
                            break;
                        default:
                            ((ProtoReader)@as).ThrowEnumException(typeof(VelnoLin.Tools.Order.OrderExecutionMode), tmp6);
                            break;
                    }
                    // A repeated field 3 overwrites the earlier value, so the last occurrence
                    // wins, as protobuf expects for scalar fields.
                    o.Value = tmp3;
                    continue;
                }
                // Unknown field numbers are skipped, not rejected, which lets older readers accept
                // messages carrying extra fields. The element is still created first, so a message
                // holding only unknown fields yields a non-null element.
                if ((o == null)) {
                    VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderExecutionMode> tmp11 = ((VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderExecutionMode>)(global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderExecutionMode>))));
                    global::ProtoBuf.ProtoReader.NoteObject(tmp11, (ProtoReader)@as);
                    o = tmp11;
                }
                ((ProtoReader)@as).SkipField();
            }
            if ((o == null)) {
                VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderExecutionMode> tmp12 = ((VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderExecutionMode>)(global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.OrderExecutionMode>))));
                global::ProtoBuf.ProtoReader.NoteObject(tmp12, (ProtoReader)@as);
                o = tmp12;
            }
            return o;
        }
        
        /// <summary>
        /// Writes a bare ScanMode as field 1. The mapping runs Files to 1 through DeepSync to 6;
        /// Undefined is an explicit member sent as 4, not as 0.
        /// </summary>
        private static void Write(VelnoLin.Tools.Order.ScanMode o, object @as) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, (global::ProtoBuf.ProtoWriter)@as);
            switch (o) {
                case VelnoLin.Tools.Order.ScanMode.Files:
                    WriteInt32(1, @as);
                    break;
                case VelnoLin.Tools.Order.ScanMode.Folders:
                    WriteInt32(2, @as);
                    break;
                case VelnoLin.Tools.Order.ScanMode.Recursive:
                    WriteInt32(3, @as);
                    break;
                case VelnoLin.Tools.Order.ScanMode.Undefined:
                    WriteInt32(4, @as);
                    break;
                case VelnoLin.Tools.Order.ScanMode.Other:
                    WriteInt32(5, @as);
                    break;
                case VelnoLin.Tools.Order.ScanMode.DeepSync:
                    WriteInt32(6, @as);
                    break;
                default:
                    // Any value outside the six members throws, so combined or cast values cannot
                    // be written.
                    ThrowEnumWriteException(@as, o);
                    break;
            }
        }
        
        /// <summary>
        /// Reads a bare ScanMode, the counterpart of the writer above. Numbers 1 to 6 map back to
        /// the same members, and 0 or anything else throws. The incoming value o is ignored.
        /// </summary>
        private static VelnoLin.Tools.Order.ScanMode Read(VelnoLin.Tools.Order.ScanMode o, object @as) {
            VelnoLin.Tools.Order.ScanMode result = default(VelnoLin.Tools.Order.ScanMode);
            int num = ReadInt322(@as);
            switch (num) {
                case 1:
                    result = VelnoLin.Tools.Order.ScanMode.Files;
                    break;
                case 2:
                    result = VelnoLin.Tools.Order.ScanMode.Folders;
                    break;
                case 3:
                    result = VelnoLin.Tools.Order.ScanMode.Recursive;
                    break;
                case 4:
                    result = VelnoLin.Tools.Order.ScanMode.Undefined;
                    break;
                case 5:
                    result = VelnoLin.Tools.Order.ScanMode.Other;
                    break;
                case 6:
                    result = VelnoLin.Tools.Order.ScanMode.DeepSync;
                    break;
                default:
                    ThrowReaderEnumException(@as, typeof(global::VelnoLin.Tools.Order.ScanMode), num);
                    break;
            }
            return result;
        }
        
        /// <summary>
        /// Writes a query element whose value is a ScanMode. It has the same layout and rules as
        /// the OrderExecutionMode version: the exact type is required, field 1 is omitted when the
        /// key is null, and fields 2 and 3 are always written.
        /// </summary>
        private static void Write(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.ScanMode> o, object @as) {
            if ((o.GetType() != typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.ScanMode>))) {
                TypeModel.ThrowUnexpectedSubtype(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Order.ScanMode>), o.GetType());
            }
            string tmp2 = o.Key;
            if ((tmp2 == null)) {
            }
            else {
                ProtoWriter.WriteFieldHeader(1, WireType.String, (ProtoWriter)@as);
                ProtoWriter.WriteString(tmp2, (ProtoWriter)@as);
            }
            VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator tmp3 = o.Operator;
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, (ProtoWriter)@as);
            // This operator table duplicates the one in the OrderExecutionMode writer and in the
            // reader. All copies must change together, or elements of one value type will decode
            // operators differently from the others.
            switch (tmp3) {
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsEqual:
                    ProtoWriter.WriteInt32(1, (ProtoWriter)@as);
                    break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsNotEqual:
                    ProtoWriter.WriteInt32(2, (ProtoWriter)@as);
                    break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsBetweenInclusive:
                    ProtoWriter.WriteInt32(3, (ProtoWriter)@as);
                    break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsBetweenExclusive:
                    ProtoWriter.WriteInt32(4, (ProtoWriter)@as);
                    break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsGreaterThan:
                    ProtoWriter.WriteInt32(5, (ProtoWriter)@as);
                    break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsGreaterThanOrEqualTo:
                    ProtoWriter.WriteInt32(6, (ProtoWriter)@as);
                    break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsLessThan:
                    ProtoWriter.WriteInt32(7, (ProtoWriter)@as);
                    break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsLessThanOrEqualTo:
                    ProtoWriter.WriteInt32(8, (ProtoWriter)@as);
                    break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsContainedWithin:
                    ProtoWriter.WriteInt32(9, (ProtoWriter)@as);
                    break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.IsNotContainedWithin:
                    ProtoWriter.WriteInt32(10, (ProtoWriter)@as);
                    break;
                default:
                    ProtoWriter.ThrowEnumException((ProtoWriter)@as, tmp3);
                    break;
            }
            VelnoLin.Tools.Order.ScanMode tmp4 = o.Value;
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, (ProtoWriter)@as);
            // The ScanMode numbering here must match the bare ScanMode read and write methods, so
            // that a standalone value and a value inside an element use the same wire numbers.
            switch (tmp4) {
                case VelnoLin.Tools.Order.ScanMode.Files:
                    ProtoWriter.WriteInt32(1, (ProtoWriter)@as);
                    break;
                case VelnoLin.Tools.Order.ScanMode.Folders:
                    ProtoWriter.WriteInt32(2, (ProtoWriter)@as);
                    break;
                case VelnoLin.Tools.Order.ScanMode.Recursive:
                    ProtoWriter.WriteInt32(3, (ProtoWriter)@as);
                    break;
                case VelnoLin.Tools.Order.ScanMode.Undefined:
                    ProtoWriter.WriteInt32(4, (ProtoWriter)@as);
                    break;
                case VelnoLin.Tools.Order.ScanMode.Other:
                    ProtoWriter.WriteInt32(5, (ProtoWriter)@as);
                    break;
                case VelnoLin.Tools.Order.ScanMode.DeepSync:
                    ProtoWriter.WriteInt32(6, (ProtoWriter)@as);
                    break;
                default:
                    ProtoWriter.ThrowEnumException((ProtoWriter)@as, tmp4);
                    break;
            }
        }
    }
}
