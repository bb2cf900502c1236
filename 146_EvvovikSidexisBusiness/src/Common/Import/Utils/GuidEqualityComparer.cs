/*
 * Compares IIdentifyable references by their Guid alone, so distinct objects sharing a Guid are
 * equal; two nulls are equal and a single null is not.
 */
using System.Collections.Generic;
using VelnoLin.Tools;

namespace Evvovik.Sidexis.Business.Common.Import.Utils
{
    public class GuidEqualityComparer<T> : IEqualityComparer<T> where T : class, IIdentifyable
    {
        public bool Equals(T x, T y)
        {
            if (x == null && y == null) return true;
            if (x == null || y == null) return false;
            return x.Guid == y.Guid;
        }

        public int GetHashCode(T obj)
        {
            // Unlike Equals, a null argument throws here.
            return obj.Guid.GetHashCode();
        }
    }
}
