/*
 * Defines the short claim type names used by the claims code, such as Role and Permission, which
 * ResolveRoleClaims reads. It can also list them by reflection as a dictionary that maps each
 * field name to its string value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VelnoLin.Fundamentals.Security.Common.Claims
{
    /// <summary>
    /// Strings used for claim types
    /// </summary>
    public static class WellKnownClaimTypes
    {
        /// <summary>
        /// Specifies the subject for the claims
        /// </summary>
        public const string Subject = "sub";

        public const string Name = "name";
        public const string GivenName = "given_name";
        public const string FamilyName = "family_name";
        public const string MiddleName = "middle_name";
        public const string NickName = "nickname";
        public const string Email = "email";

        public const string Gender = "gender";
        public const string BirthDate = "birthdate";
        public const string ZoneInfo = "zoneinfo";
        public const string Locale = "locale";

        public const string PhoneNumber = "phone_number";
        public const string Address = "address";

        public const string Id = "id";
        public const string ReferenceTokenId = "reference_token_id";

        public const string Company = "company";
        public const string Product = "product";

        public const string Category = "category";

        public const string Permission = "perm";
        public const string Role = "role";

        public const string UniqueInstanceIdentifier = "unique_instance_id";

        /// <summary>
        /// Returns all predefined claim types.
        /// </summary>
        public static IDictionary<string, string> GetWellKnownClaimTypes()
        {
            IDictionary<string, string> claimTypeList = new Dictionary<string, string>();
            var type = typeof(WellKnownClaimTypes);
            // Public static fields include the const fields, so every constant above is returned.
            // GetFields gives an empty array, not null, when nothing matches.
            FieldInfo[]? fields = type.GetFields(BindingFlags.Public | BindingFlags.Static);

            // An empty field array leads to the empty dictionary created above.
            if (fields.Any())
            {
                // GetValue ignores its argument for static fields. Keys are the C# field names, so
                // "Permission" maps to "perm". A null value would become an empty string.
                return fields.ToDictionary(x => x.Name, x => x.GetValue(type)?.ToString() ?? "");
            }

            return claimTypeList;
        }
    }
}
