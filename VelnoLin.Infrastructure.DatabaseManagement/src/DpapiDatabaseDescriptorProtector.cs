using System;
using System.Security.Cryptography;
using System.Text;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// Protects the descriptor's password with the machine's data protection (DPAPI, machine scope), so only
    /// programs of this machine can read it from the configuration files; the password is stored in Base64.
    /// </summary>
    public class DpapiDatabaseDescriptorProtector : IDatabaseDescriptorProtector
    {
        public DatabaseDescriptor Protect(DatabaseDescriptor databaseDescriptor)
        {
            if (databaseDescriptor == null) throw new ArgumentNullException(nameof(databaseDescriptor));

            var protectedPassword = string.IsNullOrEmpty(databaseDescriptor.Password)
                ? databaseDescriptor.Password
                : Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(databaseDescriptor.Password), null, DataProtectionScope.LocalMachine));

            var copy = databaseDescriptor.Copy();
            copy.Password = protectedPassword;
            return copy;
        }
    }
}
