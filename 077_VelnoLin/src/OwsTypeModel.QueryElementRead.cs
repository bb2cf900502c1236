using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Protobuf.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Order;
using VelnoLin.Tools.Query.Contracts;
using ProtoBuf;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : TypeModel
{
    #region QueryElement Read
    /// <summary>
    /// Reads a QueryElement by way of its surrogate. Each field from 501 to 568 selects one closed
    /// generic subtype of QueryElementSurrogate. The numbers run as 501–534 for single and nullable
    /// values, then 535–568 for the same types in List form. Both ranges follow the same type
    /// order, so a list subtype's number is its single subtype's number plus 34. For example, int
    /// is 511 and List&lt;int&gt; is 545. These numbers are part of the wire format, so changing or
    /// reusing them breaks data that was already written. When more than one subtype field is
    /// present, each is read on top of the surrogate built so far.
    /// </summary>
    private static QueryElement Read(object o, object value)
    {
        // A caller may pass an existing element, which is turned into a surrogate first. Fields
        // are then read into it instead of into a new object. A null result here leaves creation
        // to the first field read or to the fallback after the loop.
        QueryElementSurrogate surrogate = (QueryElementSurrogate)ConvertQueryElementToSurrogate(o);
        int _fieldNumber;
        // A field number of zero or less ends the message. An empty message therefore goes
        // straight to the fallback below.
        while ((_fieldNumber = ReadFieldHeader2(value)) > 0)
        {
            switch (_fieldNumber)
            {
                default:
                {
                    // An unknown field still forces a base surrogate to exist and be registered
                    // with the reader before the field is skipped. A later subtype field then has
                    // an object to merge from.
                    if (surrogate == null)
                    {
                        surrogate = (QueryElementSurrogate)CreateUninitializedObject(typeof(QueryElementSurrogate));
                        NoteReaderObject(surrogate, value);
                    }
                    ((ProtoReader)value).SkipField();
                    break;
                }
                // Each subtype case below replaces the surrogate with the result of ReadSubType.
                // That result may be a new, more derived instance, so the assignment must not be
                // dropped.
                case 501:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<bool>>(surrogate, value, Read);
                    break;
                }
                case 502:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<bool?>>(surrogate, value, Read);
                    break;
                }
                case 503:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<byte>>(surrogate, value, Read);
                    break;
                }
                case 504:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<byte?>>(surrogate, value, Read);
                    break;
                }
                case 505:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<char>>(surrogate, value, Read);
                    break;
                }
                case 506:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<char?>>(surrogate, value, Read);
                    break;
                }
                case 507:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<double>>(surrogate, value, Read);
                    break;
                }
                case 508:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<double?>>(surrogate, value, Read);
                    break;
                }
                case 509:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<short>>(surrogate, value, Read);
                    break;
                }
                case 510:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<short?>>(surrogate, value, Read);
                    break;
                }
                case 511:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<int>>(surrogate, value, Read);
                    break;
                }
                case 512:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<int?>>(surrogate, value, Read);
                    break;
                }
                case 513:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<long>>(surrogate, value, Read);
                    break;
                }
                case 514:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<long?>>(surrogate, value, Read);
                    break;
                }
                case 515:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<sbyte>>(surrogate, value, Read);
                    break;
                }
                case 516:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<sbyte?>>(surrogate, value, Read);
                    break;
                }
                case 517:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<float>>(surrogate, value, Read);
                    break;
                }
                case 518:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<float?>>(surrogate, value, Read);
                    break;
                }
                case 519:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<ushort>>(surrogate, value, Read);
                    break;
                }
                case 520:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<ushort?>>(surrogate, value, Read);
                    break;
                }
                case 521:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<uint>>(surrogate, value, Read);
                    break;
                }
                case 522:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<uint?>>(surrogate, value, Read);
                    break;
                }
                case 523:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<ulong>>(surrogate, value, Read);
                    break;
                }
                case 524:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<ulong?>>(surrogate, value, Read);
                    break;
                }
                case 525:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<string>>(surrogate, value, Read);
                    break;
                }
                case 526:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<Guid>>(surrogate, value, Read);
                    break;
                }
                case 527:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<DateTime>>(surrogate, value, Read);
                    break;
                }
                case 528:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<DateTime?>>(surrogate, value, Read);
                    break;
                }
                case 529:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<OrderState>>(surrogate, value, Read);
                    break;
                }
                case 530:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<OrderExecutionMode>>(surrogate, value, Read);
                    break;
                }
                case 531:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<ScanMode>>(surrogate, value, Read);
                    break;
                }
                case 532:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<MediaCategory>>(surrogate, value, Read);
                    break;
                }
                case 533:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<MediaClassification>>(surrogate, value, Read);
                    break;
                }
                case 534:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<Sex>>(surrogate, value, Read);
                    break;
                }
                case 535:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<bool>>>(surrogate, value, Read);
                    break;
                }
                case 536:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<bool?>>>(surrogate, value, Read);
                    break;
                }
                case 537:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<byte>>>(surrogate, value, Read);
                    break;
                }
                case 538:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<byte?>>>(surrogate, value, Read);
                    break;
                }
                case 539:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<char>>>(surrogate, value, Read);
                    break;
                }
                case 540:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<char?>>>(surrogate, value, Read);
                    break;
                }
                case 541:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<double>>>(surrogate, value, Read);
                    break;
                }
                case 542:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<double?>>>(surrogate, value, Read);
                    break;
                }
                case 543:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<short>>>(surrogate, value, Read);
                    break;
                }
                case 544:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<short?>>>(surrogate, value, Read);
                    break;
                }
                case 545:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<int>>>(surrogate, value, Read);
                    break;
                }
                case 546:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<int?>>>(surrogate, value, Read);
                    break;
                }
                case 547:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<long>>>(surrogate, value, Read);
                    break;
                }
                case 548:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<long?>>>(surrogate, value, Read);
                    break;
                }
                case 549:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<sbyte>>>(surrogate, value, Read);
                    break;
                }
                case 550:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<sbyte?>>>(surrogate, value, Read);
                    break;
                }
                case 551:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<float>>>(surrogate, value, Read);
                    break;
                }
                case 552:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<float?>>>(surrogate, value, Read);
                    break;
                }
                case 553:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<ushort>>>(surrogate, value, Read);
                    break;
                }
                case 554:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<ushort?>>>(surrogate, value, Read);
                    break;
                }
                case 555:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<uint>>>(surrogate, value, Read);
                    break;
                }
                case 556:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<uint?>>>(surrogate, value, Read);
                    break;
                }
                case 557:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<ulong>>>(surrogate, value, Read);
                    break;
                }
                case 558:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<ulong?>>>(surrogate, value, Read);
                    break;
                }
                case 559:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<string>>>(surrogate, value, Read);
                    break;
                }
                case 560:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<Guid>>>(surrogate, value, Read);
                    break;
                }
                case 561:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<DateTime>>>(surrogate, value, Read);
                    break;
                }
                case 562:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<DateTime?>>>(surrogate, value, Read);
                    break;
                }
                case 563:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<OrderState>>>(surrogate, value, Read);
                    break;
                }
                case 564:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<OrderExecutionMode>>>(surrogate, value, Read);
                    break;
                }
                case 565:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<ScanMode>>>(surrogate, value, Read);
                    break;
                }
                case 566:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<MediaCategory>>>(surrogate, value, Read);
                    break;
                }
                case 567:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<MediaClassification>>>(surrogate, value, Read);
                    break;
                }
                case 568:
                {
                    surrogate = ReadSubType<QueryElementSurrogate<List<Sex>>>(surrogate, value, Read);
                    break;
                }
            }
        }

        // A message with no fields at all, or with only fields of zero or less, still produces a
        // QueryElement. It is built from an uninitialized base surrogate, so null is never passed
        // to the conversion.
        if (surrogate == null)
        {
            surrogate = (QueryElementSurrogate)CreateUninitializedObject(typeof(QueryElementSurrogate));
            NoteReaderObject(surrogate, value);
        }

        // Storing the converted value back into o keeps the object handed to the caller in step
        // with the returned QueryElement.
        o = ConvertQueryElementFromSurrogate(surrogate);
        return (QueryElement)o;
    }

    /// <summary>
    /// Reads one nested subtype message into the surrogate, giving back a surrogate of type T. When
    /// the current surrogate is null or already a T, it is passed on unchanged. Otherwise a new
    /// uninitialized T is created and the existing surrogate is merged into it, so values read
    /// before the subtype field are kept.
    /// </summary>
    private static QueryElementSurrogate ReadSubType<T>(QueryElementSurrogate surrogate, object value, Func<T, object, T> read)
        where T : QueryElementSurrogate
    {
        // A null surrogate skips this step, so the cast to T further down passes null into the
        // read. That read is then responsible for creating the T.
        if (surrogate != null && !(surrogate is T))
        {
            // The new T gets no constructor call, which matches the uninitialized creation used
            // elsewhere in this reader. The merge below supplies its state.
            T created = (T)CreateUninitializedObject(typeof(T));
            // The new object is registered with the reader before the merge and the nested read.
            // References resolved while the subtype field is read then point to this instance.
            NoteReaderObject(created, value);
            surrogate = (QueryElementSurrogate)MergeReader(value, surrogate, created);
        }

        // The subtype payload is a length-delimited sub-message. The start and end tokens keep the
        // nested read within its own bounds. They must stay paired even when the read returns
        // early.
        SubItemToken token = StartReaderSubItem(value);
        // This cast cannot fail. By this point the surrogate is null, already a T, or the T just
        // produced by the merge.
        T result = read((T)surrogate, value);
        EndReaderSubItem(token, value);
        return result;
    }
    #endregion
}
