/*
 * Turns a QueryElement into a closed generic surrogate that protobuf-net can serialise as a known
 * subtype, and back again. Converting to the surrogate picks the type argument from the runtime
 * type of the value, or from the common item type when the value is a list, in which case the
 * items are copied into a List of that type. The static constructor hands every ProtoInclude type
 * of the base class to a GenericTypeFactory, so only the closed types listed there can be created.
 * Any other value type makes the factory throw IndexOutOfRangeException. Converting back reads
 * Key, Operator and the boxed value through GetValue.
 */
using VelnoLin.Data.Dto.Protobuf.Contracts.Tools;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Order;
using VelnoLin.Tools.Query.Contracts;
using ProtoBuf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Data.Dto.Protobuf.Contracts
{
    /// <summary>
    /// These <see cref="QueryElementSurrogate{TValue}"/>s implement a diamond-sum type pattern.
    /// The purpose of this is to give the library known types to reference when assigning <see cref="ProtoIncludeAttribute"/>s to <see cref="QueryElementSurrogate"/>.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(1, typeof(QueryElementSurrogate<bool>))]
    [ProtoInclude(2, typeof(QueryElementSurrogate<bool?>))]
    [ProtoInclude(3, typeof(QueryElementSurrogate<byte>))]
    [ProtoInclude(4, typeof(QueryElementSurrogate<byte?>))]
    [ProtoInclude(5, typeof(QueryElementSurrogate<char>))]
    [ProtoInclude(6, typeof(QueryElementSurrogate<char?>))]
    [ProtoInclude(7, typeof(QueryElementSurrogate<double>))]
    [ProtoInclude(8, typeof(QueryElementSurrogate<double?>))]
    [ProtoInclude(9, typeof(QueryElementSurrogate<short>))]
    [ProtoInclude(10, typeof(QueryElementSurrogate<short?>))]
    [ProtoInclude(11, typeof(QueryElementSurrogate<int>))]
    [ProtoInclude(12, typeof(QueryElementSurrogate<int?>))]
    [ProtoInclude(13, typeof(QueryElementSurrogate<long>))]
    [ProtoInclude(14, typeof(QueryElementSurrogate<long?>))]
    [ProtoInclude(15, typeof(QueryElementSurrogate<sbyte>))]
    [ProtoInclude(16, typeof(QueryElementSurrogate<sbyte?>))]
    [ProtoInclude(17, typeof(QueryElementSurrogate<float>))]
    [ProtoInclude(18, typeof(QueryElementSurrogate<float?>))]
    [ProtoInclude(19, typeof(QueryElementSurrogate<ushort>))]
    [ProtoInclude(20, typeof(QueryElementSurrogate<ushort?>))]
    [ProtoInclude(21, typeof(QueryElementSurrogate<uint>))]
    [ProtoInclude(22, typeof(QueryElementSurrogate<uint?>))]
    [ProtoInclude(23, typeof(QueryElementSurrogate<ulong>))]
    [ProtoInclude(24, typeof(QueryElementSurrogate<ulong?>))]
    [ProtoInclude(25, typeof(QueryElementSurrogate<string>))]
    [ProtoInclude(26, typeof(QueryElementSurrogate<Guid>))]
    [ProtoInclude(27, typeof(QueryElementSurrogate<DateTime>))]
    [ProtoInclude(28, typeof(QueryElementSurrogate<DateTime?>))]
    [ProtoInclude(29, typeof(QueryElementSurrogate<OrderState>))]
    [ProtoInclude(30, typeof(QueryElementSurrogate<OrderExecutionMode>))]
    [ProtoInclude(31, typeof(QueryElementSurrogate<ScanMode>))]
    [ProtoInclude(32, typeof(QueryElementSurrogate<MediaCategory>))]
    [ProtoInclude(33, typeof(QueryElementSurrogate<MediaClassification>))]
    [ProtoInclude(34, typeof(QueryElementSurrogate<Sex>))]


    [ProtoInclude(50, typeof(QueryElementSurrogate<List<bool>>))]
    [ProtoInclude(51, typeof(QueryElementSurrogate<List<bool?>>))]
    [ProtoInclude(52, typeof(QueryElementSurrogate<List<byte>>))]
    [ProtoInclude(53, typeof(QueryElementSurrogate<List<byte?>>))]
    [ProtoInclude(54, typeof(QueryElementSurrogate<List<char>>))]
    [ProtoInclude(55, typeof(QueryElementSurrogate<List<char?>>))]
    [ProtoInclude(56, typeof(QueryElementSurrogate<List<double>>))]
    [ProtoInclude(57, typeof(QueryElementSurrogate<List<double?>>))]
    [ProtoInclude(58, typeof(QueryElementSurrogate<List<short>>))]
    [ProtoInclude(59, typeof(QueryElementSurrogate<List<short?>>))]
    [ProtoInclude(60, typeof(QueryElementSurrogate<List<int>>))]
    [ProtoInclude(61, typeof(QueryElementSurrogate<List<int?>>))]
    [ProtoInclude(62, typeof(QueryElementSurrogate<List<long>>))]
    [ProtoInclude(63, typeof(QueryElementSurrogate<List<long?>>))]
    [ProtoInclude(64, typeof(QueryElementSurrogate<List<sbyte>>))]
    [ProtoInclude(65, typeof(QueryElementSurrogate<List<sbyte?>>))]
    [ProtoInclude(66, typeof(QueryElementSurrogate<List<float>>))]
    [ProtoInclude(67, typeof(QueryElementSurrogate<List<float?>>))]
    [ProtoInclude(68, typeof(QueryElementSurrogate<List<ushort>>))]
    [ProtoInclude(69, typeof(QueryElementSurrogate<List<ushort?>>))]
    [ProtoInclude(70, typeof(QueryElementSurrogate<List<uint>>))]
    [ProtoInclude(71, typeof(QueryElementSurrogate<List<uint?>>))]
    [ProtoInclude(72, typeof(QueryElementSurrogate<List<ulong>>))]
    [ProtoInclude(73, typeof(QueryElementSurrogate<List<ulong?>>))]
    [ProtoInclude(74, typeof(QueryElementSurrogate<List<string>>))]
    [ProtoInclude(75, typeof(QueryElementSurrogate<List<Guid>>))]
    [ProtoInclude(76, typeof(QueryElementSurrogate<List<DateTime>>))]
    [ProtoInclude(77, typeof(QueryElementSurrogate<List<DateTime?>>))]
    [ProtoInclude(78, typeof(QueryElementSurrogate<List<OrderState>>))]
    [ProtoInclude(79, typeof(QueryElementSurrogate<List<OrderExecutionMode>>))]
    [ProtoInclude(80, typeof(QueryElementSurrogate<List<ScanMode>>))]
    [ProtoInclude(81, typeof(QueryElementSurrogate<List<MediaCategory>>))]
    [ProtoInclude(82, typeof(QueryElementSurrogate<List<MediaClassification>>))]
    [ProtoInclude(83, typeof(QueryElementSurrogate<List<Sex>>))]
    public abstract class QueryElementSurrogate
    {
        // The base declares no ProtoMember of its own; the derived class seals these overrides and
        // tags them, so Key and Operator are written as fields of each subtype.
        public virtual string Key { get; set; }
        public virtual QueryOperator Operator { get; set; }

        public static implicit operator QueryElementSurrogate(QueryElement element)
        {
            if (element == null)
            {
                return null;
            }

            // Arrays and lists take this branch; a string is not an IList, so it takes the scalar
            // branch.
            var list = element.Value as IList;
            if (list != null)
            {
                // The item type is the type shared by the non-null items, or string when the list
                // is empty or holds only nulls; for example an ArrayList of boxed 1, 2 and 3
                // yields int.
                var itemType = TryGetUnderlyingSequenceTypeOrDefault(list) ?? typeof(string);
                // Rebuilt as a typed List so that it fits the Value parameter of the closed
                // surrogate.
                var itemList = ConvertToGenericSequence(list, itemType);
                // Order matches the surrogate constructor (key, operator, value), and the count of
                // three picks that constructor by arity.
                object[] arguments = new object[] { element.Key, element.Operator, itemList };

                var type = typeof(List<>).MakeGenericType(itemType);

                // The closed type here is QueryElementSurrogate<List<itemType>>, so both the list
                // form and the item type must be among the ProtoInclude types.
                return (QueryElementSurrogate) _genTypeFactory.Create(typeof(QueryElementSurrogate<>), type, arguments);
            }
            else
            {
                // A null value maps to the string variant. A boxed nullable arrives as its
                // underlying type, so this branch never selects the nullable variants.
                var type = element.Value?.GetType() ?? typeof(string);
                object[] arguments = new object[] { element.Key, element.Operator, element.Value };

                return (QueryElementSurrogate) _genTypeFactory.Create(typeof(QueryElementSurrogate<>), type, arguments);
            }
        }


        public static implicit operator QueryElement(QueryElementSurrogate surrogate)
        {
            if (surrogate == null)
            {
                return null;
            }

            // QueryElement takes the value before the operator, unlike the surrogate constructor.
            // A list value comes back as List<T>, not as the collection type it started as.
            return new QueryElement(surrogate.Key, surrogate.GetValue(), surrogate.Operator);
        }

        /// <summary>
        /// Gets the value from the given element.
        /// </summary>
        public abstract object GetValue();


        private static Type TryGetUnderlyingSequenceTypeOrDefault(IEnumerable sequence)
        {
            Type result = null;
            var hasNull = false;

            if (sequence == null)
            {
                throw new ArgumentNullException(nameof(sequence));
            }

            // Items of type exactly object, and nulls, never set the result; the first other item
            // fixes it, and any later non-null item of another type throws. For example [null, 5,
            // 7] gives int, while [5, "a"] throws ArgumentException.
            foreach (var item in sequence)
            {
                hasNull = hasNull || item == null;

                var currItemType = item?.GetType();

                if (result == null && currItemType != typeof(object))
                {
                    result = currItemType;
                }
                else if (result != null && currItemType != null && result != currItemType)
                {
                    throw new ArgumentException($"Sequence contains elements of different types e.g. '{result.Name}', '{currItemType}'");
                }
            }

            return result;
        }

        private static IEnumerable ConvertToGenericSequence(IEnumerable source, Type newItemType)
        {
            // IList.Add on the typed list throws when an item does not fit the item type, for
            // example a null item when the item type is a non-nullable value type.
            var list = (IList) Activator.CreateInstance(typeof(List<>).MakeGenericType(newItemType));

            foreach (var item in source)
            {
                list.Add(item);
            }

            return list;
        }
        
        /// <summary>
        /// Used to create type instance of derived <see cref="QueryElementSurrogate{TValue}"/>s dynamically
        /// </summary>
        private static readonly GenericTypeFactory _genTypeFactory;

        // Reads the attributes declared directly on this base type; a duplicated known type would
        // make the factory's dictionary throw, failing type initialisation.
        static QueryElementSurrogate()
        {
            _genTypeFactory = new GenericTypeFactory(
                typeof(QueryElementSurrogate).GetCustomAttributes(typeof(ProtoIncludeAttribute), false).OfType<ProtoIncludeAttribute>().Select(protoInclude => protoInclude.KnownType)
            );
        }
    }

    /// <summary>
    /// No parameterless constructor exists, so SkipConstructor lets protobuf-net create instances
    /// without calling the three-argument constructor.
    /// </summary>
    [ProtoContract(SkipConstructor = true)]
    public class QueryElementSurrogate<TValue> : QueryElementSurrogate
    {
        [ProtoMember(1)]
        public sealed override string Key { get; set; }

        [ProtoMember(2)]
        public sealed override QueryOperator Operator { get; set; }

        /// <summary>
        /// Tag 3 holds the typed value; its wire form depends on TValue, which the ProtoInclude tag
        /// of the subtype identifies.
        /// </summary>
        [ProtoMember(3)]
        public TValue Value { get; set; }

        /// <summary>
        /// Boxes Value so the base conversion can hand it to QueryElement without knowing TValue.
        /// </summary>
        public override object GetValue()
        {
            return Value;
        }
        
        /// <summary>
        /// The only constructor; GenericTypeFactory finds it as the single three-parameter
        /// candidate and calls it through a compiled delegate.
        /// </summary>
        public QueryElementSurrogate(string key, QueryOperator queryOperator, TValue value)
        {
            Key = key;
            Operator = queryOperator;
            Value = value;
        }
    }
}
