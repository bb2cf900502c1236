using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Claims;

namespace VelnoLin.Fundamentals.Security.Common
{
    /// <summary>
    /// Represents a client application or workstation identity.
    /// </summary>
    [Serializable]
    [SecurityCritical]
    internal sealed class OwsClientIdentity
        : OwsIdentity, IOwsClientIdentity
    {
        /// <inheritdoc />
        public String UniqueInstanceIdentifier
        {
            // Claims are read on every access, so adding or removing the claim takes effect at
            // once.
            get
            {
                Claim claim = FindFirst("unique_instance_id");
                // Returns null when the identity has no such claim.
                return claim == null ? null : (String)claim.Value;
            }
        }

        /// <summary>
        /// Creates a new <see cref="OwsClientIdentity"/> instance that copies the
        /// contents of another instance.
        /// </summary>
        /// <param name="identity">
        /// The <see cref="OwsClientIdentity"/> whose contents are
        /// copied to the new instance. Unless you are cloning an
        /// existing instance, specify <c>null</c>.
        /// </param>
        internal OwsClientIdentity(OwsClientIdentity identity)
            : base(identity)
        {
            // Required for the Clone method.
        }

        /// <summary>
        /// Creates a new <see cref="OwsClientIdentity"/> instance.
        /// </summary>
        /// <param name="claims">
        /// Claims associated with this identity.
        /// </param>
        /// <param name="authenticationType">
        /// The authentication type under which this identity is authenticated.
        /// </param>
        public OwsClientIdentity(IEnumerable<Claim> claims, String authenticationType)
            : base(claims, authenticationType)
        {
        }

        /// <inheritdoc />
        internal OwsClientIdentity(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Required for serialization.
        }

        /// <inheritdoc />
        internal OwsClientIdentity(SerializationInfo info)
            : base(info)
        {
            // Required for serialization.
        }

        /// <inheritdoc />
        public override ClaimsIdentity Clone()
        {
            // Cloning through the copy constructor keeps the clone an OwsClientIdentity rather
            // than a plain ClaimsIdentity.
            return new OwsClientIdentity(this);
        }
    }
}
