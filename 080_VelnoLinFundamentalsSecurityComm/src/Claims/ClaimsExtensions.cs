/*
 * Converts serializable claims into framework claims and edits or queries claim sequences one
 * issuer at a time. Strip and SetExclusiveClaim drop claims of given types from a single issuer.
 * ResolveRoleClaims expands role claims into permission claims through a mapping. All results are
 * lazy sequences, evaluated only when enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;

namespace VelnoLin.Fundamentals.Security.Common.Claims
{
    public static class ClaimsExtensions
    {
        public static Claim GetClaim(this OwsClaim owsClaim)
        {
            return new Claim(owsClaim.Type, owsClaim.Value, owsClaim.ValueType, owsClaim.Issuer);
        }

        /// <summary>
        /// A claim is dropped only if it matches the issuer and one of the listed types. For
        /// example, with issuer "a" and types ["role"], a role claim issued by "b" is kept.
        /// </summary>
        public static IEnumerable<Claim> Strip(this IEnumerable<Claim> source, string issuer, string[] claimTypes) => source.Where(claim =>
        {
            if (claim.Issuer != issuer)
                return true;

            if (!claimTypes.Contains(claim.Type))
                return true;

            return false;
        });

        public static IEnumerable<Claim> Strip(this IEnumerable<Claim> source, string issuer, string claimType) => source.Where(claim =>
        {
            if (claim.Issuer != issuer)
                return true;

            return claim.Type != claimType;
        });

        /// <summary>
        /// Any earlier claims of this type from this issuer are filtered out, and one string-valued
        /// claim is added at the end.
        /// </summary>
        public static IEnumerable<Claim> SetExclusiveClaim(this IEnumerable<Claim> source, string issuer, string type, string value)
        {
            return source.Strip(issuer, type).Append(new Claim(type, value, ClaimValueTypes.String, issuer));
        }

        /// <summary>
        /// SingleOrDefault throws when more than one claim matches, and it yields null when none
        /// match.
        /// </summary>
        public static string? TryGetClaimValue(this IEnumerable<Claim> source, string issuer, string type) =>
            source.SingleOrDefault(claim => claim.Issuer == issuer && claim.Type == type)?.Value;

        public static IEnumerable<Claim>? ResolveRoleClaims(
            this IEnumerable<Claim>? source,
            IDictionary<string, IEnumerable<string>>? rolesPermissionsMapping)
        {
            if (source is null)
                return null;

            return source.SelectMany(claim =>
            {
                if (claim.Type == WellKnownClaimTypes.Role)
                {
                    // A role with no entry in the mapping, or a null mapping, yields no claims at
                    // all. The new permission claims use the default issuer.
                    if (rolesPermissionsMapping != null && rolesPermissionsMapping.TryGetValue(claim.Value, out var permissions))
                        return permissions.Select(permissionName => new Claim(WellKnownClaimTypes.Permission, permissionName));

                    return new List<Claim>();
                }

                return new List<Claim> {claim};
            }).Distinct(new ClaimsComparer());
        }
    }
}
