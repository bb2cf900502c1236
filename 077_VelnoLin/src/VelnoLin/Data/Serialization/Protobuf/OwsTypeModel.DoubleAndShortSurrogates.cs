using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;
using VelnoLin.Data.Dto.Protobuf.Contracts;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Data.Serialization.Protobuf
{
    public sealed partial class OwsTypeModel : TypeModel
    {
        /// <summary>
        /// Serializes one QueryElementSurrogate&lt;double&gt; as protobuf: field 1 Key, field 2
        /// Operator, field 3 Value, in that order. Only the exact closed type is accepted; derived
        /// types are refused rather than written without their extra members.
        /// </summary>
        private static void Write(QueryElementSurrogate<double> o, object dest)
        {
            // Exact type comparison, not "is": a subclass would otherwise be written as if it were
            // the base and lose data on the round trip.
            if (((object)o).GetType() != typeof(QueryElementSurrogate<double>))
                ThrowUnexpectedSubtype(typeof(QueryElementSurrogate<double>), ((object)o).GetType());
            ProtoWriter writer = (ProtoWriter)dest;
            string key = o.Key;
            // A null Key writes no field at all, so a reader leaves Key untouched; an empty string
            // is still written and read back as empty.
            if (key != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
                ProtoWriter.WriteString(key, writer);
            }
            QueryOperator @operator = o.Operator;
            // The operator header is always written, even for the default enum value, so the
            // reader can tell "EqualTo" from "absent" only by the presence of this field.
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            // Wire numbers 1 to 10 are fixed by this table and must match the Read table below and
            // every peer; reordering the enum members does not change the wire, but editing a
            // number here breaks compatibility with stored or remote messages.
            switch (@operator)
            {
                case QueryOperator.EqualTo:
                    ProtoWriter.WriteInt32(1, writer);
                    break;
                case QueryOperator.NotEqualTo:
                    ProtoWriter.WriteInt32(2, writer);
                    break;
                case QueryOperator.GreaterThan:
                    ProtoWriter.WriteInt32(3, writer);
                    break;
                case QueryOperator.GreaterThanOrEqualTo:
                    ProtoWriter.WriteInt32(4, writer);
                    break;
                case QueryOperator.LessThan:
                    ProtoWriter.WriteInt32(5, writer);
                    break;
                case QueryOperator.LessThanOrEqualTo:
                    ProtoWriter.WriteInt32(6, writer);
                    break;
                case QueryOperator.Intersects:
                    ProtoWriter.WriteInt32(7, writer);
                    break;
                case QueryOperator.IntersectsStrict:
                    ProtoWriter.WriteInt32(8, writer);
                    break;
                case QueryOperator.IsBetween:
                    ProtoWriter.WriteInt32(9, writer);
                    break;
                case QueryOperator.IsNotNull:
                    ProtoWriter.WriteInt32(10, writer);
                    break;
                default:
                    // Any operator outside the ten listed values, such as a cast integer, fails
                    // the write instead of sending a number peers cannot map back.
                    ProtoWriter.ThrowEnumException(writer, @operator);
                    break;
            }
            double value = o.Value;
            // Fixed64 carries the double as its raw 8 IEEE bytes, so NaN, infinities and negative
            // zero survive unchanged; the field is written even when the value is 0.0.
            ProtoWriter.WriteFieldHeader(3, WireType.Fixed64, writer);
            ProtoWriter.WriteDouble(value, writer);
        }

        /// <summary>
        /// Reads fields until the end of the message or group and returns the populated instance.
        /// When o is null it is created lazily, without running a constructor, on the first field
        /// seen, or at the end if the message is empty.
        /// </summary>
        private static QueryElementSurrogate<double> Read(QueryElementSurrogate<double> o, object source)
        {
            ProtoReader reader = (ProtoReader)source;
            // Holds the last decoded operator; if field 2 is absent, Operator keeps whatever the
            // instance already had rather than this default.
            QueryOperator @operator = default(QueryOperator);
            int field;
            // ReadFieldHeader returns 0 at the end of the current message, which ends the loop;
            // fields may arrive in any order and repeat, with the last occurrence winning.
            while ((field = reader.ReadFieldHeader()) > 0)
            {
                switch (field)
                {
                    case 1:
                        if ((object)o == null)
                        {
                            // GetUninitializedObject skips constructors and field initialisers, so
                            // members not present in the message stay at their zero value, such as
                            // a null Key.
                            o = (QueryElementSurrogate<double>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<double>));
                            // Registers the new instance with the reader so reference tracking can
                            // resolve later references to this same object; it has to happen
                            // before any member is read.
                            ProtoReader.NoteObject((object)o, reader);
                        }
                        string key = reader.ReadString();
                        // A key read from the wire is never null, so this guard only mirrors the
                        // writer's skip-on-null rule.
                        if (key != null)
                        {
                            o.Key = key;
                        }
                        continue;
                    case 2:
                        if ((object)o == null)
                        {
                            o = (QueryElementSurrogate<double>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<double>));
                            ProtoReader.NoteObject((object)o, reader);
                        }
                        int operatorValue = reader.ReadInt32();
                        switch (operatorValue)
                        {
                            case 1:
                                @operator = QueryOperator.EqualTo;
                                break;
                            case 2:
                                @operator = QueryOperator.NotEqualTo;
                                break;
                            case 3:
                                @operator = QueryOperator.GreaterThan;
                                break;
                            case 4:
                                @operator = QueryOperator.GreaterThanOrEqualTo;
                                break;
                            case 5:
                                @operator = QueryOperator.LessThan;
                                break;
                            case 6:
                                @operator = QueryOperator.LessThanOrEqualTo;
                                break;
                            case 7:
                                @operator = QueryOperator.Intersects;
                                break;
                            case 8:
                                @operator = QueryOperator.IntersectsStrict;
                                break;
                            case 9:
                                @operator = QueryOperator.IsBetween;
                                break;
                            case 10:
                                @operator = QueryOperator.IsNotNull;
                                break;
                            default:
                                // An operator number outside 1 to 10, such as one sent by a peer
                                // that knows more operators, throws here rather than being stored
                                // as an undefined enum value.
                                reader.ThrowEnumException(typeof(QueryOperator), operatorValue);
                                break;
                        }
                        o.Operator = @operator;
                        continue;
                    case 3:
                        if ((object)o == null)
                        {
                            o = (QueryElementSurrogate<double>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<double>));
                            ProtoReader.NoteObject((object)o, reader);
                        }
                        double value = reader.ReadDouble();
                        o.Value = value;
                        continue;
                    // Unknown field numbers are skipped, so messages from a newer schema with
                    // extra fields still decode; the instance is still created so the result is
                    // never null.
                    default:
                        if ((object)o == null)
                        {
                            o = (QueryElementSurrogate<double>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<double>));
                            ProtoReader.NoteObject((object)o, reader);
                        }
                        reader.SkipField();
                        continue;
                }
            }
            // An empty message, with no fields at all, still yields a fresh instance instead of
            // null.
            if ((object)o == null)
            {
                o = (QueryElementSurrogate<double>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<double>));
                ProtoReader.NoteObject((object)o, reader);
            }
            return o;
        }

        /// <summary>
        /// Same layout as the double variant, except that a null Value writes no field 3 at all.
        /// </summary>
        private static void Write(QueryElementSurrogate<double?> o, object dest)
        {
            if (((object)o).GetType() != typeof(QueryElementSurrogate<double?>))
                ThrowUnexpectedSubtype(typeof(QueryElementSurrogate<double?>), ((object)o).GetType());
            ProtoWriter writer = (ProtoWriter)dest;
            string key = o.Key;
            if (key != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
                ProtoWriter.WriteString(key, writer);
            }
            QueryOperator @operator = o.Operator;
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            switch (@operator)
            {
                case QueryOperator.EqualTo:
                    ProtoWriter.WriteInt32(1, writer);
                    break;
                case QueryOperator.NotEqualTo:
                    ProtoWriter.WriteInt32(2, writer);
                    break;
                case QueryOperator.GreaterThan:
                    ProtoWriter.WriteInt32(3, writer);
                    break;
                case QueryOperator.GreaterThanOrEqualTo:
                    ProtoWriter.WriteInt32(4, writer);
                    break;
                case QueryOperator.LessThan:
                    ProtoWriter.WriteInt32(5, writer);
                    break;
                case QueryOperator.LessThanOrEqualTo:
                    ProtoWriter.WriteInt32(6, writer);
                    break;
                case QueryOperator.Intersects:
                    ProtoWriter.WriteInt32(7, writer);
                    break;
                case QueryOperator.IntersectsStrict:
                    ProtoWriter.WriteInt32(8, writer);
                    break;
                case QueryOperator.IsBetween:
                    ProtoWriter.WriteInt32(9, writer);
                    break;
                case QueryOperator.IsNotNull:
                    ProtoWriter.WriteInt32(10, writer);
                    break;
                default:
                    ProtoWriter.ThrowEnumException(writer, @operator);
                    break;
            }
            double? nullable = o.Value;
            // Returning here leaves the message with only Key and Operator; the reader then sees
            // no field 3 and Value stays null, so null and 0.0 remain distinguishable.
            if (!nullable.HasValue)
                return;
            double value = nullable.GetValueOrDefault();
            ProtoWriter.WriteFieldHeader(3, WireType.Fixed64, writer);
            ProtoWriter.WriteDouble(value, writer);
        }

        /// <summary>
        /// Mirror of the double reader. Value is non-null only if field 3 was present, and an
        /// instance made without a constructor starts with Value null.
        /// </summary>
        private static QueryElementSurrogate<double?> Read(QueryElementSurrogate<double?> o, object source)
        {
            ProtoReader reader = (ProtoReader)source;
            QueryOperator @operator = default(QueryOperator);
            int field;
            while ((field = reader.ReadFieldHeader()) > 0)
            {
                switch (field)
                {
                    case 1:
                        if ((object)o == null)
                        {
                            o = (QueryElementSurrogate<double?>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<double?>));
                            ProtoReader.NoteObject((object)o, reader);
                        }
                        string key = reader.ReadString();
                        if (key != null)
                        {
                            o.Key = key;
                        }
                        continue;
                    case 2:
                        if ((object)o == null)
                        {
                            o = (QueryElementSurrogate<double?>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<double?>));
                            ProtoReader.NoteObject((object)o, reader);
                        }
                        int operatorValue = reader.ReadInt32();
                        switch (operatorValue)
                        {
                            case 1:
                                @operator = QueryOperator.EqualTo;
                                break;
                            case 2:
                                @operator = QueryOperator.NotEqualTo;
                                break;
                            case 3:
                                @operator = QueryOperator.GreaterThan;
                                break;
                            case 4:
                                @operator = QueryOperator.GreaterThanOrEqualTo;
                                break;
                            case 5:
                                @operator = QueryOperator.LessThan;
                                break;
                            case 6:
                                @operator = QueryOperator.LessThanOrEqualTo;
                                break;
                            case 7:
                                @operator = QueryOperator.Intersects;
                                break;
                            case 8:
                                @operator = QueryOperator.IntersectsStrict;
                                break;
                            case 9:
                                @operator = QueryOperator.IsBetween;
                                break;
                            case 10:
                                @operator = QueryOperator.IsNotNull;
                                break;
                            default:
                                reader.ThrowEnumException(typeof(QueryOperator), operatorValue);
                                break;
                        }
                        o.Operator = @operator;
                        continue;
                    case 3:
                        if ((object)o == null)
                        {
                            o = (QueryElementSurrogate<double?>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<double?>));
                            ProtoReader.NoteObject((object)o, reader);
                        }
                        // Wraps the value read so that an explicit 0.0 on the wire becomes a
                        // non-null 0.0, not null.
                        double? nullable = new double?(reader.ReadDouble());
                        o.Value = nullable;
                        continue;
                    default:
                        if ((object)o == null)
                        {
                            o = (QueryElementSurrogate<double?>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<double?>));
                            ProtoReader.NoteObject((object)o, reader);
                        }
                        reader.SkipField();
                        continue;
                }
            }
            if ((object)o == null)
            {
                o = (QueryElementSurrogate<double?>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<double?>));
                ProtoReader.NoteObject((object)o, reader);
            }
            return o;
        }

        /// <summary>
        /// Same layout as the double variant, but Value goes out as a varint instead of Fixed64, so
        /// small numbers take one or two bytes. Field 3 is always written, including when it is 0.
        /// </summary>
        private static void Write(QueryElementSurrogate<short> o, object dest)
        {
            if (((object)o).GetType() != typeof(QueryElementSurrogate<short>))
                ThrowUnexpectedSubtype(typeof(QueryElementSurrogate<short>), ((object)o).GetType());
            ProtoWriter writer = (ProtoWriter)dest;
            string key = o.Key;
            if (key != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
                ProtoWriter.WriteString(key, writer);
            }
            QueryOperator @operator = o.Operator;
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            switch (@operator)
            {
                case QueryOperator.EqualTo:
                    ProtoWriter.WriteInt32(1, writer);
                    break;
                case QueryOperator.NotEqualTo:
                    ProtoWriter.WriteInt32(2, writer);
                    break;
                case QueryOperator.GreaterThan:
                    ProtoWriter.WriteInt32(3, writer);
                    break;
                case QueryOperator.GreaterThanOrEqualTo:
                    ProtoWriter.WriteInt32(4, writer);
                    break;
                case QueryOperator.LessThan:
                    ProtoWriter.WriteInt32(5, writer);
                    break;
                case QueryOperator.LessThanOrEqualTo:
                    ProtoWriter.WriteInt32(6, writer);
                    break;
                case QueryOperator.Intersects:
                    ProtoWriter.WriteInt32(7, writer);
                    break;
                case QueryOperator.IntersectsStrict:
                    ProtoWriter.WriteInt32(8, writer);
                    break;
                case QueryOperator.IsBetween:
                    ProtoWriter.WriteInt32(9, writer);
                    break;
                case QueryOperator.IsNotNull:
                    ProtoWriter.WriteInt32(10, writer);
                    break;
                default:
                    ProtoWriter.ThrowEnumException(writer, @operator);
                    break;
            }
            short value = o.Value;
            // The wire type here must stay Variant, matching ReadInt16 below; switching to a fixed
            // width would make existing messages unreadable.
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
            // Negative shorts are sign-extended, so -1 takes the full ten-byte varint rather than
            // two bytes; positives up to 127 fit in one byte.
            ProtoWriter.WriteInt16(value, writer);
        }

        /// <summary>
        /// Mirror of the double reader, with field 3 decoded as a 16-bit varint.
        /// </summary>
        private static QueryElementSurrogate<short> Read(QueryElementSurrogate<short> o, object source)
        {
            ProtoReader reader = (ProtoReader)source;
            QueryOperator @operator = default(QueryOperator);
            int field;
            while ((field = reader.ReadFieldHeader()) > 0)
            {
                switch (field)
                {
                    case 1:
                        if ((object)o == null)
                        {
                            o = (QueryElementSurrogate<short>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<short>));
                            ProtoReader.NoteObject((object)o, reader);
                        }
                        string key = reader.ReadString();
                        if (key != null)
                        {
                            o.Key = key;
                        }
                        continue;
                    case 2:
                        if ((object)o == null)
                        {
                            o = (QueryElementSurrogate<short>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<short>));
                            ProtoReader.NoteObject((object)o, reader);
                        }
                        int operatorValue = reader.ReadInt32();
                        switch (operatorValue)
                        {
                            case 1:
                                @operator = QueryOperator.EqualTo;
                                break;
                            case 2:
                                @operator = QueryOperator.NotEqualTo;
                                break;
                            case 3:
                                @operator = QueryOperator.GreaterThan;
                                break;
                            case 4:
                                @operator = QueryOperator.GreaterThanOrEqualTo;
                                break;
                            case 5:
                                @operator = QueryOperator.LessThan;
                                break;
                            case 6:
                                @operator = QueryOperator.LessThanOrEqualTo;
                                break;
                            case 7:
                                @operator = QueryOperator.Intersects;
                                break;
                            case 8:
                                @operator = QueryOperator.IntersectsStrict;
                                break;
                            case 9:
                                @operator = QueryOperator.IsBetween;
                                break;
                            case 10:
                                @operator = QueryOperator.IsNotNull;
                                break;
                            default:
                                reader.ThrowEnumException(typeof(QueryOperator), operatorValue);
                                break;
                        }
                        o.Operator = @operator;
                        continue;
                    case 3:
                        if ((object)o == null)
                        {
                            o = (QueryElementSurrogate<short>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<short>));
                            ProtoReader.NoteObject((object)o, reader);
                        }
                        // A varint on the wire that exceeds the short range, such as 40000 written
                        // by a peer that uses a wider type, is not stored silently here; the
                        // narrowing is handled by ReadInt16, so Key and Operator decoding is
                        // unaffected by this field.
                        short value = reader.ReadInt16();
                        o.Value = value;
                        continue;
                    default:
                        if ((object)o == null)
                        {
                            o = (QueryElementSurrogate<short>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<short>));
                            ProtoReader.NoteObject((object)o, reader);
                        }
                        reader.SkipField();
                        continue;
                }
            }
            if ((object)o == null)
            {
                o = (QueryElementSurrogate<short>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<short>));
                ProtoReader.NoteObject((object)o, reader);
            }
            return o;
        }

    }

}
