namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
    /// <summary>
    /// What setting up a database did to one account.
    /// </summary>
    public enum SqlAccountModificationType
    {
        NoModification,
        Created,
        Updated,
        Dropped
    }

    /// <summary>
    /// One account that setting up a database looked at, and what it did to it.
    /// </summary>
    public class SqlAccountModification
    {
        public SqlAccountModification(string userName, SqlAccountModificationType modificationType)
        {
            UserName = userName;
            ModificationType = modificationType;
        }

        public string UserName { get; }

        public SqlAccountModificationType ModificationType { get; }
    }
}
