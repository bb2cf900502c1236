/*
 * Two claims are equal when their Type and Value strings match exactly, whatever their issuer or
 * other properties, and two nulls are also equal.
 */
using System.Collections.Generic;
using System.Security.Claims;

namespace VelnoLin.Fundamentals.Security.Common.Claims
{
    /// <summary>
    /// Compares claims by their type and value.
    /// </summary>
    public class ClaimsComparer : IEqualityComparer<Claim>
    {
        /// <inheritdoc />
        public bool Equals(Claim x, Claim y)
        {
            if (x == null)
            {
                return y == null;
            }

            if (y == null)
            {
                return false;
            }

            return x.Type == y.Type && x.Value == y.Value;
        }

        /// <inheritdoc />
        public int GetHashCode(Claim obj)
        {
            // Equal claims share Type and Value, so their concatenation yields equal hash codes,
            // as Equals requires.
            return (obj.Type + obj.Value).GetHashCode();
        }
    }
}
