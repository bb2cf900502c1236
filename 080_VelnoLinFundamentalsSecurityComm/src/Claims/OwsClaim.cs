/*
 * Serializable, mutable copy of a claim's type, value, value type and issuer. GetClaim in
 * ClaimsExtensions turns it back into a framework claim.
 */
using System.Security.Claims;

namespace VelnoLin.Fundamentals.Security.Common.Claims
{
    [System.Serializable]
    public class OwsClaim
    {
        private string? type;
        private string? value;
        private string? valueType;
        private string? issuer;

        public OwsClaim()
        {
        }

        /// <summary>
        /// Only these four properties are copied. Subject, Properties and OriginalIssuer of the
        /// claim are not carried over.
        /// </summary>
        public OwsClaim(Claim claim)
        {
            Type = claim.Type;
            Value = claim.Value;
            ValueType = claim.ValueType;
            Issuer = claim.Issuer;
        }

        public string? Type
        {
            get => type; 
            set
            {
                if (type == value)
                    return;

                type = value;

            }
        }

        public string? Value
        {
            get => value;
            set
            {
                // The field needs "this." here because the setter's implicit value parameter has
                // the same name.
                if (this.value == value)
                    return;

                this.value = value;

            }
        }

        public string? ValueType
        {
            get => valueType;
            set
            {
                if (valueType == value)
                    return;

                valueType = value;

            }
        }

        public string? Issuer
        {
            get => issuer; 
            set
            {
                if (issuer == value)
                    return;

                issuer = value;
            }
        }
    }


}
