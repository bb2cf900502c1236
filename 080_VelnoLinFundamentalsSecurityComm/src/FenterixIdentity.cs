using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Claims;
using System.Security.Principal;



namespace VelnoLin.Fundamentals.Security.Common
{
    /// <summary>
    /// Base <see cref="IOwsIdentity"/> class.
    /// </summary>
    [Serializable]
    [System.Security.SecurityCritical]
    internal abstract class OwsIdentity : ClaimsIdentity, IOwsIdentity
    {
        //safeguard to prevent re-authentication after identity revocation
        private Boolean _isAuthenticationRevoked;

        /// <summary>
        /// Returns the reference token id
        /// </summary>
        public String ReferenceToken
        {
            get
            {
                // A missing claim gives null instead of throwing. FindFirst returns the first
                // match, so any later claims of the same type are ignored.
                var claim = FindFirst("reference_token_id");

                if (claim == null)
                    return null;

                return claim.Value;
            }
        }

        /// <summary>
        /// Returns the id
        /// </summary>
        public String Id
        {
            get
            {
                var claim = FindFirst("id");

                if (claim == null)
                    return null;

                return claim.Value;
            }
        }

        /// <summary>
        /// Returns the subject
        /// </summary>
        public String Subject
        {
            get
            {
                var claim = FindFirst("sub");

                if (claim == null)
                    return null;

                return claim.Value;
            }
        }

        /// <summary>
        /// Returns the name
        /// </summary>
        public override String Name
        {
            get
            {
                // This reads the literal "name" claim type rather than the name claim type
                // configured on the base identity.
                var claim = FindFirst("name");

                if (claim == null)
                    return null;

                return claim.Value;
            }
        }

        /// <summary>
        /// Returns a boolean indicating where or not the AuthenticationType property is not null.
        /// </summary>
        public override Boolean IsAuthenticated
        {
            get
            {
                // Revocation overrides the base check: once revoked, this returns false even while
                // an authentication type is still set.
                if (_isAuthenticationRevoked)
                    return false;

                return base.IsAuthenticated;
            }
        }

        protected OwsIdentity(IEnumerable<Claim> claims, String authenticationType)
            : base(claims, authenticationType)
        { }

        // Guard: Cloning implementation
        internal OwsIdentity(OwsIdentity identity)
            : base(identity)
        {
            // The revoked flag is copied so that a clone of a revoked identity cannot authenticate
            // again.
            _isAuthenticationRevoked = identity._isAuthenticationRevoked;
        }

        internal OwsIdentity(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The key is the field name without its leading underscore, "isAuthenticationRevoked",
            // and must match the key written in GetObjectData.
            _isAuthenticationRevoked = info.GetBoolean(nameof(_isAuthenticationRevoked).TrimStart('_'));
        }

        internal OwsIdentity(SerializationInfo info)
            : base(info)
        {
            _isAuthenticationRevoked = info.GetBoolean(nameof(_isAuthenticationRevoked).TrimStart('_'));
        }

        /// <summary>
        /// Nothing in this class clears the flag, so revocation is one-way and is carried through
        /// clones and serialization.
        /// </summary>
        public void RevokeAuthentication() // Guard: To ensure that the identity can no longer be used for authentication
        {
            _isAuthenticationRevoked = true;
        }

        protected override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(_isAuthenticationRevoked).TrimStart('_'), _isAuthenticationRevoked);
            base.GetObjectData(info, context);
        }
    }
}
