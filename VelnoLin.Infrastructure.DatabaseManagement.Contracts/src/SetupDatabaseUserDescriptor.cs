using System.Collections.Generic;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// A database user that setting up a database creates for an existing login, with its roles.
    /// </summary>
    public class SetupDatabaseUserDescriptor
    {
        public string UserName { get; set; }

        /// <summary>
        /// Makes the set-up database the default database of the login.
        /// </summary>
        public bool IsDefaultDatabaseForLogin { get; set; }

        public IReadOnlyCollection<SqlServerDatabaseRoleNames> DatabaseRoles { get; set; } = new SqlServerDatabaseRoleNames[0];
    }
}
