/*
 * Carries an OrderBy through protobuf-net as a contract with two numbered members, the ordering
 * elements and the coalesce flag. The two implicit conversions map between the surrogate and
 * OrderBy in both directions, and each maps null to null.
 */
using VelnoLin.Tools.Extensions.Query;
using ProtoBuf;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VelnoLin.Data.Dto.Protobuf.Contracts
{
    /// <summary>
    /// SkipConstructor makes the serializer build instances without running a constructor, so the
    /// list initializer below applies only to instances created in code.
    /// </summary>
    [ProtoContract(SkipConstructor = true)]
    public class OrderBySurrogate
    {
        [ProtoMember(1)]
        public List<OrderByElement> OrderByElements { get; set; } = new List<OrderByElement>();

        [ProtoMember(2)]
        public bool IsCoalesce { get; set; }

        public static implicit operator OrderBySurrogate(OrderBy orderBy)
        {
            if (orderBy == null)
            {
                return null;
            }

            return new OrderBySurrogate()
            {
                OrderByElements = new List<OrderByElement>(orderBy.OrderByElements),
                IsCoalesce = orderBy.IsCoalesce
            };
        }

        public static implicit operator OrderBy(OrderBySurrogate surrogate)
        {
            if (surrogate == null)
            {
                return null;
            }

            return new OrderBy(surrogate.OrderByElements, surrogate.IsCoalesce);
        }
    }
}
