// Stand-in for the Windows local user management of VelnoLin.Infrastructure.Advanced (ADSI "WinNT://" user and
// group entries, the LSA account rights, the local password policy), which needs Windows. Users and groups are kept
// in a table of this process; the entries handed out are DirectoryEntry objects that carry the account's name.
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Security.Principal;

namespace VelnoLin.Infrastructure.Advanced.WindowsUserManagement
{
    /// <summary>The LSA account rights the provisioning grants or removes.</summary>
    public enum LsaPolicy
    {
        LsaAddAccountRights,
        LsaExecuteAsBatchJob,
        LsaLogonAsBatchJob,
        LsaDenyInteractiveLogon,
        LsaLogonAsAService
    }

    /// <summary>Well-known security identifiers.</summary>
    public static class WindowsSecurityIdentifier
    {
        public static SecurityIdentifier WorldSecurityIdentifier { get; } = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
    }

    /// <summary>A password that the local password policy rejects; the status code names the rule.</summary>
    public class PasswordPolicyException : Exception
    {
        public PasswordPolicyException(int statusCode, string message)
            : base(message)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; }
    }

    /// <summary>The local password policy.</summary>
    public class LocalPasswordPolicy
    {
        public LocalPasswordPolicy(uint minPasswordLength)
        {
            MinPasswordLength = minPasswordLength;
        }

        public uint MinPasswordLength { get; }

        public uint GetMinPasswordLen() => MinPasswordLength;
    }

    public static class PolicyHelper
    {
        /// <summary>The policy of this machine: at least 8 characters (the Windows default of a domain member).</summary>
        public static LocalPasswordPolicy GetLocalPasswordPolicy() => new LocalPasswordPolicy(8);

        /// <summary>
        /// Throws when the password is shorter than the policy's minimum (status 2245, NERR_PasswordTooShort) or
        /// contains the user name (status 2703).
        /// </summary>
        public static void ValidatePasswordForWindowsUser(string userName, string password)
        {
            if ((password ?? string.Empty).Length < GetLocalPasswordPolicy().MinPasswordLength)
                throw new PasswordPolicyException(2245, "The password is shorter than the policy allows.");
            if (!string.IsNullOrEmpty(userName) && password.IndexOf(userName, StringComparison.OrdinalIgnoreCase) >= 0)
                throw new PasswordPolicyException(2703, "The password contains the user name.");
        }
    }

    public static class WindowsUserManager
    {
        private sealed class Account
        {
            public string Password;
            public bool Enabled;
            public bool PasswordNeverExpires;
            public readonly HashSet<LsaPolicy> Rights = new HashSet<LsaPolicy>();
            public readonly HashSet<string> Members = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        }

        private static readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);

        private static DirectoryEntry Entry(string name) => new DirectoryEntry("WinNT://" + Environment.MachineName + "/" + name);

        private static string NameOf(DirectoryEntry entry) => entry.Path.Substring(entry.Path.LastIndexOf('/') + 1);

        private static Account Get(DirectoryEntry entry)
        {
            lock (Accounts)
            {
                if (!Accounts.TryGetValue(NameOf(entry), out var account))
                    throw new InvalidOperationException($"The local account '{NameOf(entry)}' does not exist.");
                return account;
            }
        }

        public static DirectoryEntry GetLocalWindowsUserOrDefault(string userName)
        {
            lock (Accounts)
                return Accounts.ContainsKey(userName) ? Entry(userName) : null;
        }

        public static DirectoryEntry CreateLocalWindowsUser(string userName, string password)
        {
            lock (Accounts)
            {
                if (Accounts.ContainsKey(userName))
                    throw new InvalidOperationException($"The local account '{userName}' already exists.");
                Accounts[userName] = new Account { Password = password };
                return Entry(userName);
            }
        }

        public static void SetPasswordOfWindowsUser(DirectoryEntry user, string password) => Get(user).Password = password;

        public static void DeleteLocalWindowsUser(DirectoryEntry user)
        {
            lock (Accounts)
            {
                Accounts.Remove(NameOf(user));
                foreach (var group in Accounts.Values)
                    group.Members.Remove(NameOf(user));
            }
        }

        /// <summary>The local group of a security identifier (created in the table on first use).</summary>
        public static DirectoryEntry ToDirectoryEntry(SecurityIdentifier securityIdentifier)
        {
            var name = securityIdentifier.Value;
            lock (Accounts)
            {
                if (!Accounts.ContainsKey(name))
                    Accounts[name] = new Account();
            }

            return Entry(name);
        }

        public static bool IsUserMemberOfLocalGroup(DirectoryEntry group, DirectoryEntry user) => Get(group).Members.Contains(NameOf(user));

        public static void AddUserToLocalGroup(DirectoryEntry group, DirectoryEntry user) => Get(group).Members.Add(NameOf(user));

        public static DirectoryEntry EnableWindowsUserAccount(this DirectoryEntry user)
        {
            Get(user).Enabled = true;
            return user;
        }

        public static DirectoryEntry SetPolicyForWindowsUser(this DirectoryEntry user, LsaPolicy policy)
        {
            Get(user).Rights.Add(policy);
            return user;
        }

        public static DirectoryEntry RemovePolicyForWindowsUser(this DirectoryEntry user, LsaPolicy policy)
        {
            Get(user).Rights.Remove(policy);
            return user;
        }

        public static DirectoryEntry SetPasswordOfWindowsUserToNonExpire(this DirectoryEntry user)
        {
            Get(user).PasswordNeverExpires = true;
            return user;
        }

        /// <summary>The rights a local account holds (what the LSA would list).</summary>
        public static IReadOnlyCollection<LsaPolicy> GetPoliciesOfWindowsUser(DirectoryEntry user) => Get(user).Rights.ToList();
    }
}
