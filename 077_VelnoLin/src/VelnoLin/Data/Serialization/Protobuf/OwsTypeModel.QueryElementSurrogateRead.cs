using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Protobuf.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Order;
using ProtoBuf;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf
{
    /// <summary>
    /// Precompiled protobuf type model for the data transfer objects.
    /// </summary>
    public sealed partial class OwsTypeModel : TypeModel
    {
        /// <summary>
        /// Reads a query element surrogate, resolving its concrete value type from the field number.
        /// </summary>
        private static QueryElementSurrogate ReadQueryElementSurrogate(object value, object source)
        {
            var reader = (ProtoReader)source;
            int field;

            // Reads until the header returns zero, which marks the end of the current message;
            // fields may arrive in any order and may repeat.
            while ((field = reader.ReadFieldHeader()) > 0)
            {
                switch (field)
                {
                    // Field numbers 501 to 534 carry a single value and 535 to 568 a list, each
                    // pair of numbers giving a type and its nullable form; the numbers are part of
                    // the wire format, so changing or reusing one breaks existing data.
                    case 501: value = ReadSubType<bool>(value, reader, Read); break;
                    case 502: value = ReadSubType<bool?>(value, reader, Read); break;
                    case 503: value = ReadSubType<byte>(value, reader, Read); break;
                    case 504: value = ReadSubType<byte?>(value, reader, Read); break;
                    case 505: value = ReadSubType<char>(value, reader, Read); break;
                    case 506: value = ReadSubType<char?>(value, reader, Read); break;
                    case 507: value = ReadSubType<double>(value, reader, Read); break;
                    case 508: value = ReadSubType<double?>(value, reader, Read); break;
                    case 509: value = ReadSubType<short>(value, reader, Read); break;
                    case 510: value = ReadSubType<short?>(value, reader, Read); break;
                    case 511: value = ReadSubType<int>(value, reader, Read); break;
                    case 512: value = ReadSubType<int?>(value, reader, Read); break;
                    case 513: value = ReadSubType<long>(value, reader, Read); break;
                    case 514: value = ReadSubType<long?>(value, reader, Read); break;
                    case 515: value = ReadSubType<sbyte>(value, reader, Read); break;
                    case 516: value = ReadSubType<sbyte?>(value, reader, Read); break;
                    case 517: value = ReadSubType<float>(value, reader, Read); break;
                    case 518: value = ReadSubType<float?>(value, reader, Read); break;
                    case 519: value = ReadSubType<ushort>(value, reader, Read); break;
                    case 520: value = ReadSubType<ushort?>(value, reader, Read); break;
                    case 521: value = ReadSubType<uint>(value, reader, Read); break;
                    case 522: value = ReadSubType<uint?>(value, reader, Read); break;
                    case 523: value = ReadSubType<ulong>(value, reader, Read); break;
                    case 524: value = ReadSubType<ulong?>(value, reader, Read); break;
                    case 525: value = ReadSubType<string>(value, reader, Read); break;
                    case 526: value = ReadSubType<Guid>(value, reader, Read); break;
                    case 527: value = ReadSubType<DateTime>(value, reader, Read); break;
                    case 528: value = ReadSubType<DateTime?>(value, reader, Read); break;
                    case 529: value = ReadSubType<OrderState>(value, reader, Read); break;
                    case 530: value = ReadSubType<OrderExecutionMode>(value, reader, Read); break;
                    case 531: value = ReadSubType<ScanMode>(value, reader, Read); break;
                    case 532: value = ReadSubType<MediaCategory>(value, reader, Read); break;
                    case 533: value = ReadSubType<MediaClassification>(value, reader, Read); break;
                    case 534: value = ReadSubType<Sex>(value, reader, Read); break;
                    case 535: value = ReadSubType<List<bool>>(value, reader, Read); break;
                    case 536: value = ReadSubType<List<bool?>>(value, reader, Read); break;
                    case 537: value = ReadSubType<List<byte>>(value, reader, Read); break;
                    case 538: value = ReadSubType<List<byte?>>(value, reader, Read); break;
                    case 539: value = ReadSubType<List<char>>(value, reader, Read); break;
                    case 540: value = ReadSubType<List<char?>>(value, reader, Read); break;
                    case 541: value = ReadSubType<List<double>>(value, reader, Read); break;
                    case 542: value = ReadSubType<List<double?>>(value, reader, Read); break;
                    case 543: value = ReadSubType<List<short>>(value, reader, Read); break;
                    case 544: value = ReadSubType<List<short?>>(value, reader, Read); break;
                    case 545: value = ReadSubType<List<int>>(value, reader, Read); break;
                    case 546: value = ReadSubType<List<int?>>(value, reader, Read); break;
                    case 547: value = ReadSubType<List<long>>(value, reader, Read); break;
                    case 548: value = ReadSubType<List<long?>>(value, reader, Read); break;
                    case 549: value = ReadSubType<List<sbyte>>(value, reader, Read); break;
                    case 550: value = ReadSubType<List<sbyte?>>(value, reader, Read); break;
                    case 551: value = ReadSubType<List<float>>(value, reader, Read); break;
                    case 552: value = ReadSubType<List<float?>>(value, reader, Read); break;
                    case 553: value = ReadSubType<List<ushort>>(value, reader, Read); break;
                    case 554: value = ReadSubType<List<ushort?>>(value, reader, Read); break;
                    case 555: value = ReadSubType<List<uint>>(value, reader, Read); break;
                    case 556: value = ReadSubType<List<uint?>>(value, reader, Read); break;
                    case 557: value = ReadSubType<List<ulong>>(value, reader, Read); break;
                    case 558: value = ReadSubType<List<ulong?>>(value, reader, Read); break;
                    case 559: value = ReadSubType<List<string>>(value, reader, Read); break;
                    case 560: value = ReadSubType<List<Guid>>(value, reader, Read); break;
                    case 561: value = ReadSubType<List<DateTime>>(value, reader, Read); break;
                    case 562: value = ReadSubType<List<DateTime?>>(value, reader, Read); break;
                    case 563: value = ReadSubType<List<OrderState>>(value, reader, Read); break;
                    case 564: value = ReadSubType<List<OrderExecutionMode>>(value, reader, Read); break;
                    case 565: value = ReadSubType<List<ScanMode>>(value, reader, Read); break;
                    case 566: value = ReadSubType<List<MediaCategory>>(value, reader, Read); break;
                    case 567: value = ReadSubType<List<MediaClassification>>(value, reader, Read); break;
                    case 568: value = ReadSubType<List<Sex>>(value, reader, Read); break;
                    // Unknown fields are skipped rather than rejected, so data carrying field
                    // numbers outside this table still reads; an untyped base instance is created
                    // first so the element has an object even if no known field follows.
                    default:
                        if (value == null)
                        {
                            value = CreateQueryElementSurrogate(reader);
                        }
                        reader.SkipField();
                        break;
                }
            }

            // An empty message, or one with only unknown fields, still yields a non-null base
            // surrogate.
            if (value == null)
            {
                value = CreateQueryElementSurrogate(reader);
            }

            // The cast holds because every path above leaves value as a QueryElementSurrogate or a
            // subtype of it.
            return (QueryElementSurrogate)value;
        }

        private static QueryElementSurrogate CreateQueryElementSurrogate(ProtoReader reader)
        {
            // The base surrogate is created without running a constructor, so none of its field
            // initialisers or constructor logic apply.
            var created = (QueryElementSurrogate)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate));
            // The object is registered with the reader before it is populated, keeping the
            // reader's object tracking in step with creation order.
            ProtoReader.NoteObject(created, reader);
            return created;
        }

        private static QueryElementSurrogate<T> ReadSubType<T>(
            object value,
            ProtoReader reader,
            Func<QueryElementSurrogate<T>, ProtoReader, QueryElementSurrogate<T>> read)
        {
            // When an earlier field already produced an instance of a different kind, a fresh
            // instance of the requested kind is created and the data read so far is merged into
            // it, so the element ends up typed by the later field while keeping the earlier
            // values.
            if (value != null && !(value is QueryElementSurrogate<T>))
            {
                var created = (QueryElementSurrogate<T>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<T>));
                ProtoReader.NoteObject(created, reader);
                // Merge returns the merged object; its result replaces value so the read below
                // continues on the new instance rather than the old one.
                value = (QueryElementSurrogate)ProtoReader.Merge(reader, value, created);
            }

            // The field holds a length-prefixed sub-message; StartSubItem and EndSubItem bound the
            // read to that length, and the token must be passed back so the reader resumes at the
            // outer level after it.
            var token = ProtoReader.StartSubItem(reader);
            // A null value reaches the read delegate when this is the first kind-bearing field, so
            // the delegate must handle creating the instance itself.
            var result = read((QueryElementSurrogate<T>)value, reader);
            ProtoReader.EndSubItem(token, reader);
            return result;
        }
    }
}
