using VelnoLin.Data.Dto.Protobuf.Contracts;
using ProtoBuf.Meta;
using System;

namespace VelnoLin.Data.Serialization.Protobuf
{
    /// <summary>
    /// A TypeModel class of surrogate types for all ows ioc related contracts.
    /// </summary>
    public sealed partial class OwsTypeModel : TypeModel
    {
        /// <summary>
        /// Writes a QueryElementSurrogate&lt;ushort&gt; as up to three fields: 1 is Key (string), 2
        /// is Operator (varint), 3 is Value (varint). The field numbers and the operator codes must
        /// stay the same in Write and Read, or data written earlier will no longer read back
        /// correctly.
        /// </summary>
        private static void Write(QueryElementSurrogate<ushort> o, object @as)
        {
            // Only the exact closed generic type is accepted. A derived instance would lose its
            // extra members here, so it is rejected with an error rather than cut down in silence.
            if (o.GetType() != typeof(QueryElementSurrogate<ushort>)) ThrowUnexpectedSubtype(typeof(QueryElementSurrogate<ushort>), o.GetType());
            string value = o.Key;
            // A null Key writes no field at all. On reading, the missing field leaves Key at its
            // default, so null round-trips as null.
            if (value != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, (ProtoBuf.ProtoWriter)@as);
                ProtoBuf.ProtoWriter.WriteString(value, (ProtoBuf.ProtoWriter)@as);
            }
            VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator value0 = o.Operator;

            // The operator field is always written, even for the default enum value. The reader
            // therefore always sees an explicit operator code.
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, (ProtoBuf.ProtoWriter)@as);
            // Each operator has a fixed code from 1 to 10, for example GreaterThan is 4. The code
            // does not depend on the enum's numeric value, so reordering the enum does not change
            // the wire format. Adding an operator needs a new case here and in every Read.
            switch (value0)
            {
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains: ProtoBuf.ProtoWriter.WriteInt32(1, (ProtoBuf.ProtoWriter)@as); break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal: ProtoBuf.ProtoWriter.WriteInt32(2, (ProtoBuf.ProtoWriter)@as); break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.ExclusiveRange: ProtoBuf.ProtoWriter.WriteInt32(3, (ProtoBuf.ProtoWriter)@as); break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan: ProtoBuf.ProtoWriter.WriteInt32(4, (ProtoBuf.ProtoWriter)@as); break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual: ProtoBuf.ProtoWriter.WriteInt32(5, (ProtoBuf.ProtoWriter)@as); break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.InclusiveRange: ProtoBuf.ProtoWriter.WriteInt32(6, (ProtoBuf.ProtoWriter)@as); break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan: ProtoBuf.ProtoWriter.WriteInt32(7, (ProtoBuf.ProtoWriter)@as); break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual: ProtoBuf.ProtoWriter.WriteInt32(8, (ProtoBuf.ProtoWriter)@as); break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.None: ProtoBuf.ProtoWriter.WriteInt32(9, (ProtoBuf.ProtoWriter)@as); break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual: ProtoBuf.ProtoWriter.WriteInt32(10, (ProtoBuf.ProtoWriter)@as); break;
                // An operator value outside the listed members stops the write with an error
                // instead of sending a code the reader would not accept.
                default: ProtoBuf.ProtoWriter.ThrowEnumException((ProtoBuf.ProtoWriter)@as, value0); break;
            }
            ushort value1 = o.Value;

            // The Value field is always written, so a zero value still appears on the wire.
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, (ProtoBuf.ProtoWriter)@as);
            ProtoBuf.ProtoWriter.WriteUInt16(value1, (ProtoBuf.ProtoWriter)@as);
        }
        /// <summary>
        /// Fills o from the fields in the stream. When o is null, a new instance is created on
        /// first use. Fields may arrive in any order, and if a field is repeated the last one wins.
        /// </summary>
        private static QueryElementSurrogate<ushort> Read(QueryElementSurrogate<ushort> o, object @as)
        {
            // This holds the decoded operator for the current field-2 record only. It is assigned
            // to o on each occurrence, so its initial default never reaches o directly.
            VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator xvalue0 = default(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);

            int fieldNumber;
            // ReadFieldHeader returns zero or less at the end of this message, which ends the
            // loop.
            while ((fieldNumber = ((ProtoBuf.ProtoReader)@as).ReadFieldHeader()) > 0)
            {
                switch (fieldNumber)
                {
                    case 1:
                        // Every branch creates the instance lazily in the same way, so whichever
                        // field comes first allocates it. GetUninitializedObject skips
                        // constructors, so no constructor defaults or logic apply to the result.
                        if (o == null)
                        {
                            object obj = ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<ushort>));
                            // The new object is registered with the reader right away, before its
                            // fields are set, so that references met later in the stream can
                            // resolve to it.
                            ProtoBuf.ProtoReader.NoteObject(obj, (ProtoBuf.ProtoReader)@as);
                            o = (QueryElementSurrogate<ushort>)obj;
                        }
                        string value = ((ProtoBuf.ProtoReader)@as).ReadString();
                        // A null from ReadString leaves Key unchanged instead of overwriting it.
                        if (value != null)
                        {
                            o.Key = value;
                        }
                        continue;
                    case 2:
                        if (o == null)
                        {
                            object obj0 = ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<ushort>));
                            ProtoBuf.ProtoReader.NoteObject(obj0, (ProtoBuf.ProtoReader)@as);
                            o = (QueryElementSurrogate<ushort>)obj0;
                        }
                        int enumValue = ((ProtoBuf.ProtoReader)@as).ReadInt32();
                        // These codes are the inverse of the table in Write. A code outside 1 to
                        // 10 raises an error, as the description promises for an unrecognised
                        // operator.
                        switch (enumValue)
                        {
                            case 1: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains; break;
                            case 2: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal; break;
                            case 3: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.ExclusiveRange; break;
                            case 4: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan; break;
                            case 5: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual; break;
                            case 6: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.InclusiveRange; break;
                            case 7: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan; break;
                            case 8: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual; break;
                            case 9: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.None; break;
                            case 10: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual; break;
                            default: ((ProtoBuf.ProtoReader)@as).ThrowEnumException(typeof(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), enumValue); break;
                        }
                        VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator xvalue00 = xvalue0;
                        o.Operator = xvalue00;
                        continue;
                    case 3:
                        if (o == null)
                        {
                            object obj00 = ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<ushort>));
                            ProtoBuf.ProtoReader.NoteObject(obj00, (ProtoBuf.ProtoReader)@as);
                            o = (QueryElementSurrogate<ushort>)obj00;
                        }
                        ushort xvalue01 = ((ProtoBuf.ProtoReader)@as).ReadUInt16();
                        o.Value = xvalue01;
                        continue;
                    // Unknown field numbers are skipped, so data from a newer writer that adds
                    // fields can still be read. The instance is still created here so that the
                    // result is never null.
                    default:
                        if (o == null)
                        {
                            object obj001 = ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<ushort>));
                            ProtoBuf.ProtoReader.NoteObject(obj001, (ProtoBuf.ProtoReader)@as);
                            o = (QueryElementSurrogate<ushort>)obj001;
                        }
                        ((ProtoBuf.ProtoReader)@as).SkipField();
                        continue;
                }
            }
            // An empty message still produces an instance. Its members keep their uninitialised
            // defaults: null Key, the default operator and a zero Value.
            if (o == null)
            {
                object obj002 = ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<ushort>));
                ProtoBuf.ProtoReader.NoteObject(obj002, (ProtoBuf.ProtoReader)@as);
                o = (QueryElementSurrogate<ushort>)obj002;
            }

            return o;
        }
        /// <summary>
        /// Same layout as the ushort version, except that Value is optional. A null Value is left
        /// out of the stream entirely.
        /// </summary>
        private static void Write(QueryElementSurrogate<ushort?> o, object @as)
        {
            // Only the exact closed generic type is accepted, so a derived instance causes an
            // error instead of losing its extra members.
            if (o.GetType() != typeof(QueryElementSurrogate<ushort?>)) ThrowUnexpectedSubtype(typeof(QueryElementSurrogate<ushort?>), o.GetType());
            string value = o.Key;
            if (value != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, (ProtoBuf.ProtoWriter)@as);
                ProtoBuf.ProtoWriter.WriteString(value, (ProtoBuf.ProtoWriter)@as);
            }
            VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator value0 = o.Operator;

            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, (ProtoBuf.ProtoWriter)@as);
            switch (value0)
            {
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains: ProtoBuf.ProtoWriter.WriteInt32(1, (ProtoBuf.ProtoWriter)@as); break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal: ProtoBuf.ProtoWriter.WriteInt32(2, (ProtoBuf.ProtoWriter)@as); break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.ExclusiveRange: ProtoBuf.ProtoWriter.WriteInt32(3, (ProtoBuf.ProtoWriter)@as); break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan: ProtoBuf.ProtoWriter.WriteInt32(4, (ProtoBuf.ProtoWriter)@as); break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual: ProtoBuf.ProtoWriter.WriteInt32(5, (ProtoBuf.ProtoWriter)@as); break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.InclusiveRange: ProtoBuf.ProtoWriter.WriteInt32(6, (ProtoBuf.ProtoWriter)@as); break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan: ProtoBuf.ProtoWriter.WriteInt32(7, (ProtoBuf.ProtoWriter)@as); break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual: ProtoBuf.ProtoWriter.WriteInt32(8, (ProtoBuf.ProtoWriter)@as); break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.None: ProtoBuf.ProtoWriter.WriteInt32(9, (ProtoBuf.ProtoWriter)@as); break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual: ProtoBuf.ProtoWriter.WriteInt32(10, (ProtoBuf.ProtoWriter)@as); break;
                default: ProtoBuf.ProtoWriter.ThrowEnumException((ProtoBuf.ProtoWriter)@as, value0); break;
            }
            ushort? value1 = o.Value;
            // When Value is null, no field 3 is written. The reader then never assigns Value, so
            // null round-trips as null, while 0 is written and reads back as 0.
            if (value1 != null)
            {
                ushort primitiveValue = value1.GetValueOrDefault();
                ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, (ProtoBuf.ProtoWriter)@as);
                ProtoBuf.ProtoWriter.WriteUInt16(primitiveValue, (ProtoBuf.ProtoWriter)@as);
            }
        }
        /// <summary>
        /// Reads the nullable-value variant. It uses the same field numbers and operator codes as
        /// the others, so it accepts streams written by the non-nullable ushort writer.
        /// </summary>
        private static QueryElementSurrogate<ushort?> Read(QueryElementSurrogate<ushort?> o, object @as)
        {
            VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator xvalue0 = default(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);

            int fieldNumber;
            // The loop ends when ReadFieldHeader reports no more fields in this message.
            while ((fieldNumber = ((ProtoBuf.ProtoReader)@as).ReadFieldHeader()) > 0)
            {
                switch (fieldNumber)
                {
                    case 1:
                        // The instance is created lazily, without running a constructor, and
                        // registered with the reader before its fields are assigned.
                        if (o == null)
                        {
                            object obj = ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<ushort?>));
                            ProtoBuf.ProtoReader.NoteObject(obj, (ProtoBuf.ProtoReader)@as);
                            o = (QueryElementSurrogate<ushort?>)obj;
                        }
                        string value = ((ProtoBuf.ProtoReader)@as).ReadString();
                        if (value != null)
                        {
                            o.Key = value;
                        }
                        continue;
                    case 2:
                        if (o == null)
                        {
                            object obj0 = ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<ushort?>));
                            ProtoBuf.ProtoReader.NoteObject(obj0, (ProtoBuf.ProtoReader)@as);
                            o = (QueryElementSurrogate<ushort?>)obj0;
                        }
                        int enumValue = ((ProtoBuf.ProtoReader)@as).ReadInt32();
                        // This is the inverse of the operator table in Write. An unknown code
                        // raises an error instead of mapping to some default member.
                        switch (enumValue)
                        {
                            case 1: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains; break;
                            case 2: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal; break;
                            case 3: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.ExclusiveRange; break;
                            case 4: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan; break;
                            case 5: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual; break;
                            case 6: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.InclusiveRange; break;
                            case 7: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan; break;
                            case 8: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual; break;
                            case 9: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.None; break;
                            case 10: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual; break;
                            default: ((ProtoBuf.ProtoReader)@as).ThrowEnumException(typeof(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), enumValue); break;
                        }
                        VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator xvalue00 = xvalue0;
                        o.Operator = xvalue00;
                        continue;
                    case 3:
                        if (o == null)
                        {
                            object obj00 = ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<ushort?>));
                            ProtoBuf.ProtoReader.NoteObject(obj00, (ProtoBuf.ProtoReader)@as);
                            o = (QueryElementSurrogate<ushort?>)obj00;
                        }
                        // The wire value is wrapped so that a present field 3 always gives a
                        // non-null Value. Only an absent field leaves Value null.
                        ushort? xvalue01 = new ushort?(((ProtoBuf.ProtoReader)@as).ReadUInt16());
                        o.Value = xvalue01;
                        continue;
                    // Unknown fields are skipped so that newer writers stay readable, and the
                    // instance is still created so the result is never null.
                    default:
                        if (o == null)
                        {
                            object obj001 = ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<ushort?>));
                            ProtoBuf.ProtoReader.NoteObject(obj001, (ProtoBuf.ProtoReader)@as);
                            o = (QueryElementSurrogate<ushort?>)obj001;
                        }
                        ((ProtoBuf.ProtoReader)@as).SkipField();
                        continue;
                }
            }
            // An empty message yields an instance with a null Key, the default operator and a null
            // Value.
            if (o == null)
            {
                object obj002 = ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<ushort?>));
                ProtoBuf.ProtoReader.NoteObject(obj002, (ProtoBuf.ProtoReader)@as);
                o = (QueryElementSurrogate<ushort?>)obj002;
            }

            return o;
        }
        /// <summary>
        /// Same layout as the ushort version, with field 3 holding a uint varint. Values up to
        /// 4294967295 take as many as 5 bytes on the wire.
        /// </summary>
        private static void Write(QueryElementSurrogate<uint> o, object @as)
        {
            // Only the exact closed generic type is accepted, so a derived instance causes an
            // error instead of losing its extra members.
            if (o.GetType() != typeof(QueryElementSurrogate<uint>)) ThrowUnexpectedSubtype(typeof(QueryElementSurrogate<uint>), o.GetType());
            string value = o.Key;
            if (value != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, (ProtoBuf.ProtoWriter)@as);
                ProtoBuf.ProtoWriter.WriteString(value, (ProtoBuf.ProtoWriter)@as);
            }
            VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator value0 = o.Operator;

            // The operator field is always written, using the same 1 to 10 code table as the other
            // Write methods.
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, (ProtoBuf.ProtoWriter)@as);
            switch (value0)
            {
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains: ProtoBuf.ProtoWriter.WriteInt32(1, (ProtoBuf.ProtoWriter)@as); break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal: ProtoBuf.ProtoWriter.WriteInt32(2, (ProtoBuf.ProtoWriter)@as); break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.ExclusiveRange: ProtoBuf.ProtoWriter.WriteInt32(3, (ProtoBuf.ProtoWriter)@as); break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan: ProtoBuf.ProtoWriter.WriteInt32(4, (ProtoBuf.ProtoWriter)@as); break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual: ProtoBuf.ProtoWriter.WriteInt32(5, (ProtoBuf.ProtoWriter)@as); break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.InclusiveRange: ProtoBuf.ProtoWriter.WriteInt32(6, (ProtoBuf.ProtoWriter)@as); break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan: ProtoBuf.ProtoWriter.WriteInt32(7, (ProtoBuf.ProtoWriter)@as); break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual: ProtoBuf.ProtoWriter.WriteInt32(8, (ProtoBuf.ProtoWriter)@as); break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.None: ProtoBuf.ProtoWriter.WriteInt32(9, (ProtoBuf.ProtoWriter)@as); break;
                case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual: ProtoBuf.ProtoWriter.WriteInt32(10, (ProtoBuf.ProtoWriter)@as); break;
                default: ProtoBuf.ProtoWriter.ThrowEnumException((ProtoBuf.ProtoWriter)@as, value0); break;
            }
            uint value1 = o.Value;

            // Value is always written, including zero, because uint has no null to mark an absent
            // value.
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, (ProtoBuf.ProtoWriter)@as);
            ProtoBuf.ProtoWriter.WriteUInt32(value1, (ProtoBuf.ProtoWriter)@as);
        }
        /// <summary>
        /// Reads the uint variant. Field numbers and operator codes match the other Read methods,
        /// so fields can arrive in any order and the last repeat wins.
        /// </summary>
        private static QueryElementSurrogate<uint> Read(QueryElementSurrogate<uint> o, object @as)
        {
            VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator xvalue0 = default(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);

            int fieldNumber;
            // The loop stops when ReadFieldHeader reports no more fields in this message.
            while ((fieldNumber = ((ProtoBuf.ProtoReader)@as).ReadFieldHeader()) > 0)
            {
                switch (fieldNumber)
                {
                    case 1:
                        // The instance is created lazily, without running a constructor, and
                        // registered with the reader before its fields are assigned.
                        if (o == null)
                        {
                            object obj = ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<uint>));
                            ProtoBuf.ProtoReader.NoteObject(obj, (ProtoBuf.ProtoReader)@as);
                            o = (QueryElementSurrogate<uint>)obj;
                        }
                        string value = ((ProtoBuf.ProtoReader)@as).ReadString();
                        if (value != null)
                        {
                            o.Key = value;
                        }
                        continue;
                    case 2:
                        if (o == null)
                        {
                            object obj0 = ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<uint>));
                            ProtoBuf.ProtoReader.NoteObject(obj0, (ProtoBuf.ProtoReader)@as);
                            o = (QueryElementSurrogate<uint>)obj0;
                        }
                        int enumValue = ((ProtoBuf.ProtoReader)@as).ReadInt32();
                        // This is the inverse of the operator table in Write. A code outside 1 to
                        // 10 raises an error.
                        switch (enumValue)
                        {
                            case 1: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains; break;
                            case 2: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal; break;
                            case 3: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.ExclusiveRange; break;
                            case 4: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan; break;
                            case 5: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual; break;
                            case 6: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.InclusiveRange; break;
                            case 7: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan; break;
                            case 8: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual; break;
                            case 9: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.None; break;
                            case 10: xvalue0 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual; break;
                            default: ((ProtoBuf.ProtoReader)@as).ThrowEnumException(typeof(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), enumValue); break;
                        }
                        VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator xvalue00 = xvalue0;
                        o.Operator = xvalue00;
                        continue;
                    case 3:
                        if (o == null)
                        {
                            object obj00 = ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<uint>));
                            ProtoBuf.ProtoReader.NoteObject(obj00, (ProtoBuf.ProtoReader)@as);
                            o = (QueryElementSurrogate<uint>)obj00;
                        }
                        uint xvalue01 = ((ProtoBuf.ProtoReader)@as).ReadUInt32();
                        o.Value = xvalue01;
                        continue;
                    // Unknown fields are skipped so that newer writers stay readable, and the
                    // instance is still created so the result is never null.
                    default:
                        if (o == null)
                        {
                            object obj001 = ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<uint>));
                            ProtoBuf.ProtoReader.NoteObject(obj001, (ProtoBuf.ProtoReader)@as);
                            o = (QueryElementSurrogate<uint>)obj001;
                        }
                        ((ProtoBuf.ProtoReader)@as).SkipField();
                        continue;
                }
            }
            // An empty message yields an instance with a null Key, the default operator and a zero
            // Value.
            if (o == null)
            {
                object obj002 = ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<uint>));
                ProtoBuf.ProtoReader.NoteObject(obj002, (ProtoBuf.ProtoReader)@as);
                o = (QueryElementSurrogate<uint>)obj002;
            }

            return o;
        }
    }
}
