namespace ConfigMigration.Contracts
{
    /// <summary>
    /// Enumerates all available migration types one or the other machine are.
    /// </summary>
    public static class MigrationTypes
    {
        /// <summary>
        /// Master type
        /// </summary>
        public const string Master = "Master";

        /// <summary>
        /// Client type
        /// </summary>
        public const string Client = "Client";
    }
}
