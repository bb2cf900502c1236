using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Protobuf.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Order;
using ProtoBuf;
using ProtoBuf.Meta;
using ProtoBuf.Serializers;
using IExtensible = ProtoBuf.IExtensible;

namespace VelnoLin.Data.Serialization.Protobuf
{
    public sealed partial class OwsTypeModel : TypeModel
    {
        private static void WriteQueryElementSurrogateSubtype(object value, object writer)
        {
            // Each subtype is written under its own fixed field number, from 501 to 568. A reader
            // maps the number back to the closed generic type, so changing or reusing a number
            // breaks decoding of already-written data. New kinds need a fresh number.
            if (TryWriteSubtype<QueryElementSurrogate<bool>>(value, 501, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<bool?>>(value, 502, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<byte>>(value, 503, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<byte?>>(value, 504, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<char>>(value, 505, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<char?>>(value, 506, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<double>>(value, 507, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<double?>>(value, 508, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<short>>(value, 509, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<short?>>(value, 510, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<int>>(value, 511, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<int?>>(value, 512, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<long>>(value, 513, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<long?>>(value, 514, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<sbyte>>(value, 515, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<sbyte?>>(value, 516, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<float>>(value, 517, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<float?>>(value, 518, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<ushort>>(value, 519, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<ushort?>>(value, 520, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<uint>>(value, 521, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<uint?>>(value, 522, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<ulong>>(value, 523, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<ulong?>>(value, 524, writer, Write)) return;
            // A string element has no nullable twin because string is already a reference type.
            // Guid has no nullable twin and takes the single number 526, so DateTime starts at
            // 527.
            if (TryWriteSubtype<QueryElementSurrogate<string>>(value, 525, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<Guid>>(value, 526, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<DateTime>>(value, 527, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<DateTime?>>(value, 528, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<OrderState>>(value, 529, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<OrderExecutionMode>>(value, 530, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<ScanMode>>(value, 531, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<MediaCategory>>(value, 532, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<MediaClassification>>(value, 533, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<Sex>>(value, 534, writer, Write)) return;
            // List-valued kinds follow the scalar kinds in the same order. The first list kind
            // sits 34 above its scalar counterpart, for example 501 for bool and 535 for
            // List<bool>. The gap is one less for enums, so List<Sex> is 568 where Sex is 534.
            if (TryWriteSubtype<QueryElementSurrogate<List<bool>>>(value, 535, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<bool?>>>(value, 536, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<byte>>>(value, 537, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<byte?>>>(value, 538, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<char>>>(value, 539, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<char?>>>(value, 540, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<double>>>(value, 541, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<double?>>>(value, 542, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<short>>>(value, 543, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<short?>>>(value, 544, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<int>>>(value, 545, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<int?>>>(value, 546, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<long>>>(value, 547, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<long?>>>(value, 548, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<sbyte>>>(value, 549, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<sbyte?>>>(value, 550, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<float>>>(value, 551, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<float?>>>(value, 552, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<ushort>>>(value, 553, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<ushort?>>>(value, 554, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<uint>>>(value, 555, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<uint?>>>(value, 556, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<ulong>>>(value, 557, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<ulong?>>>(value, 558, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<string>>>(value, 559, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<Guid>>>(value, 560, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<DateTime>>>(value, 561, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<DateTime?>>>(value, 562, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<OrderState>>>(value, 563, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<OrderExecutionMode>>>(value, 564, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<ScanMode>>>(value, 565, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<MediaCategory>>>(value, 566, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<MediaClassification>>>(value, 567, writer, Write)) return;
            if (TryWriteSubtype<QueryElementSurrogate<List<Sex>>>(value, 568, writer, Write)) return;

            // None of the listed subtypes matched. Only an instance of exactly the non-generic
            // base type is accepted here, and it gets no subtype field. Any other derived type
            // throws, so an unlisted element kind cannot be silently written as the base type.
            if (value.GetType() != typeof(QueryElementSurrogate))
            {
                ThrowUnexpectedSubtype(typeof(QueryElementSurrogate), value.GetType());
            }
        }

        /// <summary>
        /// Writes value as one length-prefixed sub-message under fieldNumber when it is a
        /// TSurrogate, and returns true. Returns false and writes nothing otherwise, so callers can
        /// try the next candidate type.
        /// </summary>
        private static bool TryWriteSubtype<TSurrogate>(object value, int fieldNumber, object writer, Action<TSurrogate, object> write)
            where TSurrogate : class
        {
            // An "as" cast matches only this exact closed generic type. For example, a
            // QueryElementSurrogate<int> never matches the <int?> or <long> candidates, because
            // generic types of different arguments are unrelated.
            TSurrogate surrogate = value as TSurrogate;
            if (surrogate == null)
            {
                return false;
            }

            // The header, the sub-item start and the sub-item end must come in this order. The
            // length prefix of the nested message is fixed up when EndSubItem runs, so skipping
            // EndSubItem after StartSubItem leaves the writer with an unfinished length-delimited
            // field.
            ProtoWriter.WriteFieldHeader(fieldNumber, WireType.String, (ProtoWriter)writer);
            SubItemToken token = ProtoWriter.StartSubItem(null, (ProtoWriter)writer);
            write(surrogate, writer);
            ProtoWriter.EndSubItem(token, (ProtoWriter)writer);
            return true;
        }
    }
}
