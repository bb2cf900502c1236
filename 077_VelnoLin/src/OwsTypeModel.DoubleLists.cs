using System;
using System.Collections.Generic;

using ProtoBuf;
using ProtoBuf.Meta;

using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Data.Dto.Protobuf.Contracts;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : TypeModel
    {
        /// <summary>
        /// Writes a char-list query element as three fields. Field 1 holds the key as a string,
        /// field 2 holds the operator as a varint, and field 3 holds one unpacked varint per value.
        /// </summary>
        private static void Write(QueryElementSurrogate<List<char?>> obj, object dest)
        {
            ProtoWriter writer = (ProtoWriter)dest;
            // Only the exact closed generic type is accepted. A derived type would carry members
            // this serializer does not know about, so it is rejected rather than written
            // partially.
            if (obj.GetType() != typeof(QueryElementSurrogate<List<char?>>))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(QueryElementSurrogate<List<char?>>), obj.GetType());
            }
            string key = obj.Key;
            // A null key is omitted entirely. On reading, a missing key leaves Key null, so null
            // survives the round trip.
            if (key != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
                ProtoWriter.WriteString(key, writer);
            }
            QueryOperator op = obj.Operator;
            // Field 2 is always written, even for the enum default, so the reader always receives
            // an operator.
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            switch (op)
            {
                case QueryOperator.Equal:
                    // The wire numbers 1 to 10 are fixed per operator and must match the mapping
                    // in Read. Changing one of them or reordering them breaks compatibility with
                    // data already written. Any operator not listed here throws instead of being
                    // written.
                    ProtoWriter.WriteInt32(1, writer);
                    break;
                case QueryOperator.NotEqual:
                    ProtoWriter.WriteInt32(2, writer);
                    break;
                case QueryOperator.LessThan:
                    ProtoWriter.WriteInt32(3, writer);
                    break;
                case QueryOperator.LessThanOrEqual:
                    ProtoWriter.WriteInt32(4, writer);
                    break;
                case QueryOperator.MoreThan:
                    ProtoWriter.WriteInt32(5, writer);
                    break;
                case QueryOperator.MoreThanOrEqual:
                    ProtoWriter.WriteInt32(6, writer);
                    break;
                case QueryOperator.Contains:
                    ProtoWriter.WriteInt32(7, writer);
                    break;
                case QueryOperator.NotContains:
                    ProtoWriter.WriteInt32(8, writer);
                    break;
                case QueryOperator.StartsWith:
                    ProtoWriter.WriteInt32(9, writer);
                    break;
                case QueryOperator.EndsWith:
                    ProtoWriter.WriteInt32(10, writer);
                    break;
                default:
                    ProtoWriter.ThrowEnumException(writer, op);
                    break;
            }
            List<char?> values = obj.Value;
            // When Value is null, field 3 is not written at all. An empty list is not written
            // either, and both cases come back from Read as a null Value.
            if (values != null)
            {
                foreach (char? item in values)
                {
                    // Casting a null char? to char throws InvalidOperationException, so a null
                    // entry in Value aborts the write partway through. Null entries have no
                    // representation on the wire.
                    char value = (char)item;
                    ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
                    // The char is written as its UTF-16 code unit, a varint of 0 to 65535. For
                    // example, 'A' goes out as 65. Read casts the ushort back to char, which
                    // yields the same code unit.
                    ProtoWriter.WriteUInt16((ushort)value, writer);
                }
            }
        }

        /// <summary>
        /// Reads fields until ReadFieldHeader returns 0. The existing obj is updated when one is
        /// passed in, and a new instance is created otherwise.
        /// </summary>
        private static QueryElementSurrogate<List<char?>> Read(QueryElementSurrogate<List<char?>> obj, object source)
        {
            ProtoReader reader = (ProtoReader)source;
            int field;
            while ((field = reader.ReadFieldHeader()) > 0)
            {
                if (obj == null)
                {
                    // The instance is created without running a constructor, so fields missing
                    // from the stream keep their CLR defaults rather than any values a constructor
                    // would set. It is created only once the first field header is seen.
                    obj = (QueryElementSurrogate<List<char?>>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<char?>>));
                    // Registering the new instance with the reader happens before its fields are
                    // filled. This lets the reader track the object as soon as it exists.
                    ProtoReader.NoteObject(obj, reader);
                }
                switch (field)
                {
                    case 1:
                        string key = reader.ReadString();
                        // A non-null key always replaces Key. When field 1 repeats, the last value
                        // read wins.
                        if (key != null)
                        {
                            obj.Key = key;
                        }
                        break;
                    case 2:
                        int wireValue = reader.ReadInt32();
                        // The op variable starts at the enum default. It is reassigned by every
                        // case except default, and the default case throws instead of falling
                        // through to the assignment below.
                        QueryOperator op = default(QueryOperator);
                        switch (wireValue)
                        {
                            case 1:
                                op = QueryOperator.Equal;
                                break;
                            case 2:
                                op = QueryOperator.NotEqual;
                                break;
                            case 3:
                                op = QueryOperator.LessThan;
                                break;
                            case 4:
                                op = QueryOperator.LessThanOrEqual;
                                break;
                            case 5:
                                op = QueryOperator.MoreThan;
                                break;
                            case 6:
                                op = QueryOperator.MoreThanOrEqual;
                                break;
                            case 7:
                                op = QueryOperator.Contains;
                                break;
                            case 8:
                                op = QueryOperator.NotContains;
                                break;
                            case 9:
                                op = QueryOperator.StartsWith;
                                break;
                            case 10:
                                op = QueryOperator.EndsWith;
                                break;
                            default:
                                reader.ThrowEnumException(typeof(QueryOperator), wireValue);
                                break;
                        }
                        obj.Operator = op;
                        break;
                    case 3:
                        List<char?> list = obj.Value;
                        List<char?> original = list;
                        if (list == null)
                        {
                            list = new List<char?>();
                        }
                        // Any wire type other than String is treated as a single unpacked value.
                        if (reader.WireType != WireType.String)
                        {
                            int fieldNumber = reader.FieldNumber;
                            do
                            {
                                // Each unpacked entry is one varint on its own field-3 header. The
                                // loop keeps consuming headers as long as the next one is also
                                // field 3, so a run of repeated entries is read in one pass.
                                list.Add((char)reader.ReadUInt16());
                            }
                            while (reader.TryReadFieldHeader(fieldNumber));
                        }
                        else
                        {
                            // Wire type String on field 3 means the packed form: one
                            // length-prefixed block holding the values back to back. Both the
                            // packed and unpacked forms are accepted even though Write only emits
                            // the unpacked one.
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            while (ProtoReader.HasSubValue(WireType.Variant, reader))
                            {
                                list.Add((char)reader.ReadUInt16());
                            }
                            ProtoReader.EndSubItem(token, reader);
                        }
                        // Value is assigned only when a new list was created. An existing list is
                        // appended to in place, so field 3 appearing several times in the stream
                        // adds to the same list rather than replacing it.
                        if (!ReferenceEquals(original, list))
                        {
                            obj.Value = list;
                        }
                        break;
                    // Unknown field numbers are skipped, so data from a writer that has added
                    // extra fields can still be read.
                    default:
                        reader.SkipField();
                        break;
                }
            }
            // Input with no fields at all still returns an uninitialized instance, never null. Key
            // and Value are then null, and Operator is the enum default.
            if (obj == null)
            {
                obj = (QueryElementSurrogate<List<char?>>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<char?>>));
                ProtoReader.NoteObject(obj, reader);
            }
            return obj;
        }

        /// <summary>
        /// Writes a double-list query element. The layout matches the char version, except that
        /// field 3 carries Fixed64 values.
        /// </summary>
        private static void Write(QueryElementSurrogate<List<double>> obj, object dest)
        {
            ProtoWriter writer = (ProtoWriter)dest;
            if (obj.GetType() != typeof(QueryElementSurrogate<List<double>>))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(QueryElementSurrogate<List<double>>), obj.GetType());
            }
            string key = obj.Key;
            if (key != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
                ProtoWriter.WriteString(key, writer);
            }
            QueryOperator op = obj.Operator;
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            switch (op)
            {
                case QueryOperator.Equal:
                    ProtoWriter.WriteInt32(1, writer);
                    break;
                case QueryOperator.NotEqual:
                    ProtoWriter.WriteInt32(2, writer);
                    break;
                case QueryOperator.LessThan:
                    ProtoWriter.WriteInt32(3, writer);
                    break;
                case QueryOperator.LessThanOrEqual:
                    ProtoWriter.WriteInt32(4, writer);
                    break;
                case QueryOperator.MoreThan:
                    ProtoWriter.WriteInt32(5, writer);
                    break;
                case QueryOperator.MoreThanOrEqual:
                    ProtoWriter.WriteInt32(6, writer);
                    break;
                case QueryOperator.Contains:
                    ProtoWriter.WriteInt32(7, writer);
                    break;
                case QueryOperator.NotContains:
                    ProtoWriter.WriteInt32(8, writer);
                    break;
                case QueryOperator.StartsWith:
                    ProtoWriter.WriteInt32(9, writer);
                    break;
                case QueryOperator.EndsWith:
                    ProtoWriter.WriteInt32(10, writer);
                    break;
                default:
                    ProtoWriter.ThrowEnumException(writer, op);
                    break;
            }
            List<double> values = obj.Value;
            if (values != null)
            {
                foreach (double value in values)
                {
                    // Doubles use the Fixed64 wire type, which is 8 bytes per value in IEEE 754
                    // form, so NaN and the infinities pass through unchanged.
                    ProtoWriter.WriteFieldHeader(3, WireType.Fixed64, writer);
                    ProtoWriter.WriteDouble(value, writer);
                }
            }
        }

        /// <summary>
        /// Reads a double-list query element. It has the same rules as the char reader: lists are
        /// appended to in place, and the packed and unpacked forms are both accepted.
        /// </summary>
        private static QueryElementSurrogate<List<double>> Read(QueryElementSurrogate<List<double>> obj, object source)
        {
            ProtoReader reader = (ProtoReader)source;
            int field;
            while ((field = reader.ReadFieldHeader()) > 0)
            {
                if (obj == null)
                {
                    obj = (QueryElementSurrogate<List<double>>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<double>>));
                    ProtoReader.NoteObject(obj, reader);
                }
                switch (field)
                {
                    case 1:
                        string key = reader.ReadString();
                        if (key != null)
                        {
                            obj.Key = key;
                        }
                        break;
                    case 2:
                        int wireValue = reader.ReadInt32();
                        QueryOperator op = default(QueryOperator);
                        switch (wireValue)
                        {
                            case 1:
                                op = QueryOperator.Equal;
                                break;
                            case 2:
                                op = QueryOperator.NotEqual;
                                break;
                            case 3:
                                op = QueryOperator.LessThan;
                                break;
                            case 4:
                                op = QueryOperator.LessThanOrEqual;
                                break;
                            case 5:
                                op = QueryOperator.MoreThan;
                                break;
                            case 6:
                                op = QueryOperator.MoreThanOrEqual;
                                break;
                            case 7:
                                op = QueryOperator.Contains;
                                break;
                            case 8:
                                op = QueryOperator.NotContains;
                                break;
                            case 9:
                                op = QueryOperator.StartsWith;
                                break;
                            case 10:
                                op = QueryOperator.EndsWith;
                                break;
                            default:
                                reader.ThrowEnumException(typeof(QueryOperator), wireValue);
                                break;
                        }
                        obj.Operator = op;
                        break;
                    case 3:
                        List<double> list = obj.Value;
                        List<double> original = list;
                        if (list == null)
                        {
                            list = new List<double>();
                        }
                        if (reader.WireType != WireType.String)
                        {
                            int fieldNumber = reader.FieldNumber;
                            do
                            {
                                list.Add(reader.ReadDouble());
                            }
                            while (reader.TryReadFieldHeader(fieldNumber));
                        }
                        else
                        {
                            SubItemToken token = ProtoReader.StartSubItem(reader);
                            // In the packed form, the reader expects back-to-back 8-byte values
                            // with no per-value headers.
                            while (ProtoReader.HasSubValue(WireType.Fixed64, reader))
                            {
                                list.Add(reader.ReadDouble());
                            }
                            ProtoReader.EndSubItem(token, reader);
                        }
                        if (!ReferenceEquals(original, list))
                        {
                            obj.Value = list;
                        }
                        break;
                    default:
                        reader.SkipField();
                        break;
                }
            }
            if (obj == null)
            {
                obj = (QueryElementSurrogate<List<double>>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<double>>));
                ProtoReader.NoteObject(obj, reader);
            }
            return obj;
        }

        /// <summary>
        /// Writes a nullable-double list using the same field-3 Fixed64 layout as the non-nullable
        /// double list.
        /// </summary>
        private static void Write(QueryElementSurrogate<List<double?>> obj, object dest)
        {
            ProtoWriter writer = (ProtoWriter)dest;
            if (obj.GetType() != typeof(QueryElementSurrogate<List<double?>>))
            {
                TypeModel.ThrowUnexpectedSubtype(typeof(QueryElementSurrogate<List<double?>>), obj.GetType());
            }
            string key = obj.Key;
            if (key != null)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
                ProtoWriter.WriteString(key, writer);
            }
            QueryOperator op = obj.Operator;
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            switch (op)
            {
                case QueryOperator.Equal:
                    ProtoWriter.WriteInt32(1, writer);
                    break;
                case QueryOperator.NotEqual:
                    ProtoWriter.WriteInt32(2, writer);
                    break;
                case QueryOperator.LessThan:
                    ProtoWriter.WriteInt32(3, writer);
                    break;
                case QueryOperator.LessThanOrEqual:
                    ProtoWriter.WriteInt32(4, writer);
                    break;
                case QueryOperator.MoreThan:
                    ProtoWriter.WriteInt32(5, writer);
                    break;
                case QueryOperator.MoreThanOrEqual:
                    ProtoWriter.WriteInt32(6, writer);
                    break;
                case QueryOperator.Contains:
                    ProtoWriter.WriteInt32(7, writer);
                    break;
                case QueryOperator.NotContains:
                    ProtoWriter.WriteInt32(8, writer);
                    break;
                case QueryOperator.StartsWith:
                    ProtoWriter.WriteInt32(9, writer);
                    break;
                case QueryOperator.EndsWith:
                    ProtoWriter.WriteInt32(10, writer);
                    break;
                default:
                    ProtoWriter.ThrowEnumException(writer, op);
                    break;
            }
            List<double?> values = obj.Value;
            if (values != null)
            {
                foreach (double? item in values)
                {
                    // As with the char list, casting a null double? throws, so every entry must
                    // have a value before writing.
                    double value = (double)item;
                    ProtoWriter.WriteFieldHeader(3, WireType.Fixed64, writer);
                    ProtoWriter.WriteDouble(value, writer);
                }
            }
        }
    }
