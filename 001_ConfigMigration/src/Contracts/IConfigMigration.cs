namespace ConfigMigration.Contracts
{
    /// <summary>
    /// Migrates the configuration of the classic installation into the new one.
    /// </summary>
    public interface IConfigMigration
    {
        /// <summary>
        /// Runs the migration for the given command line
        /// (-newsidexispath=, -oldsidexispath=, -masterstation=, -pdatapath=).
        /// </summary>
        void Run(string[] commandLineArguments);
    }
}
