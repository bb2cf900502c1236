/*
 * Compares identifiable objects by their Guid alone, so two distinct instances with the same Guid
 * count as equal.
 */
namespace Evvovik.Business.Import.Utils
{
    #region Usings

    using VelnoLin.Tools;
    using System.Collections.Generic;

    #endregion

    public class GuidEqualityComparer<T> : IEqualityComparer<T>
        where T : class, IIdentifyable
    {
        #region Methods

        #region Interface Methods

        public bool Equals(T x, T y)
        {
            if (ReferenceEquals(x, null) && ReferenceEquals(y, null)) return true;
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null)) return false;
            return x.Guid == y.Guid;
        }

        public int GetHashCode(T obj)
        {
            // A null object hashes to 0, consistent with Equals treating two nulls as equal.
            return obj?.Guid.GetHashCode() ?? 0;
        }

        #endregion

        #endregion
    }
}
