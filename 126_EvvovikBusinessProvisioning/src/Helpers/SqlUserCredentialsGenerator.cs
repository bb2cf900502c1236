using System;
using System.Security.Cryptography;
using System.Text;
using VelnoLin.Infrastructure.Core.Credentials;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System.Threading;
using System.Threading.Tasks;
using Evvovik.Business.Provisioning.S4Migration.Keys;

namespace Evvovik.Business.Provisioning.Helpers
{
    /// <summary>
    /// The SQL Server logins of the product's database, each with a password derived from the installation's seed
    /// and the login name (SHA-256), so every provisioning run of one installation derives the same passwords.
    /// </summary>
    public static class SqlUserCredentialsGenerator
    {
        public const string S4DbServiceUserName = "S4DBService";

        public static UserCredentials GenerateS4DbUserCredentials(string seed) => Generate(seed, DatabaseLoginKey.S4DBUser);

        public static UserCredentials GenerateS4DbAdminCredentials(string seed) => Generate(seed, DatabaseLoginKey.S4DBAdmin);

        public static UserCredentials GetS4DbServiceCredentials(string seed) => Generate(seed, S4DbServiceUserName);

        private static UserCredentials Generate(string seed, string userName)
        {
            if (string.IsNullOrEmpty(seed)) throw new ArgumentException("A credentials seed is required.", nameof(seed));
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(seed + "|" + userName));
                // Upper and lower case letters, digits and a symbol, as SQL Server's password policy asks.
                return new UserCredentials(userName, "S4#" + Convert.ToBase64String(hash, 0, 18).Replace('/', 'x').Replace('+', 'y') + "a1");
            }
        }
    }

    /// <summary>
    /// Changes on the product's database server that the provisioning makes for the product's own accounts.
    /// </summary>
    public static class SidexisDatabaseHandler
    {
        public const string S4AdminLoginName = "S4Admin";

        /// <summary>Sets the password of the product's administrator login on the database's server.</summary>
        public static Task SetS4AdminPasswordAsync(DatabaseDescriptor sidexisDatabaseDescriptor, string password, CancellationToken cancellationToken)
        {
            return AsyncSqlServerDatabaseManagement.SetLoginPasswordAsync(sidexisDatabaseDescriptor, S4AdminLoginName, password, cancellationToken);
        }
    }
}
