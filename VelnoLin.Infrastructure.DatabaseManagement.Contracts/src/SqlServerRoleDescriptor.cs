namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// A SQL Server server role, e.g. <see cref="SysAdmin"/>.
    /// </summary>
    public class SqlServerRoleDescriptor
    {
        /// <summary>
        /// The only predefined role; other names go through the constructor, which does not check
        /// them.
        /// </summary>
        public static readonly SqlServerRoleDescriptor SysAdmin = new SqlServerRoleDescriptor("sysadmin");

        public SqlServerRoleDescriptor(string roleName)
        {
            RoleName = roleName;
        }

        public string RoleName { get; }

        public override string ToString()
        {
            // Gives the plain role name, e.g. "sysadmin".
            return RoleName;
        }
    }
}
