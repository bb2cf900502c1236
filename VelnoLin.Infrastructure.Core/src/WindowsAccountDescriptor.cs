using System;
using System.Security.Principal;

namespace VelnoLin.Infrastructure.Core
{
    /// <summary>
    /// A Windows account or group, named by a well-known SID, by its account name or by its SID.
    /// </summary>
    public class WindowsAccountDescriptor
    {
        public WindowsAccountDescriptor(WellKnownSidType wellKnownSidType)
        {
            WellKnownSidType = wellKnownSidType;
        }

        public WindowsAccountDescriptor(string accountName)
        {
            if (string.IsNullOrWhiteSpace(accountName))
            {
                throw new ArgumentException("An account name is required.", nameof(accountName));
            }

            AccountName = accountName;
        }

        public WindowsAccountDescriptor(SecurityIdentifier securityIdentifier)
        {
            SecurityIdentifier = securityIdentifier ?? throw new ArgumentNullException(nameof(securityIdentifier));
        }

        public WellKnownSidType? WellKnownSidType { get; }

        public string AccountName { get; }

        public SecurityIdentifier SecurityIdentifier { get; }

        /// <summary>
        /// The SID of the account; an account name is looked up on this machine or its domain.
        /// </summary>
        public SecurityIdentifier ToSecurityIdentifier()
        {
            if (SecurityIdentifier != null)
            {
                return SecurityIdentifier;
            }

            if (WellKnownSidType.HasValue)
            {
                return new SecurityIdentifier(WellKnownSidType.Value, null);
            }

            return (SecurityIdentifier)new NTAccount(AccountName).Translate(typeof(SecurityIdentifier));
        }

        public override string ToString()
        {
            if (AccountName != null)
            {
                return AccountName;
            }

            return SecurityIdentifier != null ? SecurityIdentifier.Value : WellKnownSidType.ToString();
        }
    }
}
