using System;

namespace VelnoLin.Fundamentals.Security.Common.Claims
{
    /// <summary>
    /// Associates a claim type with the decorated element.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    public class ClaimTypeAttribute : Attribute
    {
        /// <summary>
        /// The associated claim type.
        /// </summary>
        public string ClaimType { get; private set; }

        /// <summary>
        /// Creates the attribute for the given claim type.
        /// </summary>
        /// <param name="claimType">The claim type.</param>
        public ClaimTypeAttribute(string claimType)
        {
            // No check is made, so the claim type may be null or empty. Several instances are
            // allowed on one element, and they are not inherited.
            this.ClaimType = claimType;
        }
    }
}
