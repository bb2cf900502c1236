using System;

namespace VelnoLin.Business.Model.Configuration
{
    /// <summary>
    /// Marks a configuration type that is only accepted when it is signed, directly or through
    /// its chain, by a certificate carrying the given issuer marker (e.g. "Sidexis[Issuer]").
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class RequiresSignatureAttribute : Attribute
    {
        public RequiresSignatureAttribute(string issuer)
        {
            Issuer = issuer;
        }

        /// <summary>
        /// The issuer marker the signing certificate must carry.
        /// </summary>
        public string Issuer { get; }
    }
}
