using VelnoLin.Fundamentals.Security.Common.Claims;
using System;

namespace VelnoLin.Fundamentals.Security.Common.IdentityKey
{
    /// <summary>
    /// Plain data record for a licence-style key; it performs no validation of dates, serial or
    /// claims.
    /// </summary>
    public class IdentityKey
    {
        /// <summary>
        /// Gets or sets the valid from.
        /// </summary>
        /// <value>
        /// The valid from.
        /// </value>
        public DateTime? ValidFrom { get; set; }

        /// <summary>
        /// Gets or sets the valid to.
        /// </summary>
        /// <value>
        /// The valid to.
        /// </value>
        public DateTime? ValidTo { get; set; }

        /// <summary>
        /// Gets or sets the serial.
        /// </summary>
        /// <value>
        /// The serial.
        /// </value>
        public string Serial { get; set; }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        public int Version { get; set; }

        public IdentityKeyType IdentityType { get; set; }

        public string BoundCertificate { get; set; }

        /// <summary>
        /// May be null; nothing here initializes the array.
        /// </summary>
        public Claims.OwsClaim[] Claims { get; set; }
    }
}
