namespace Evvovik.Api.Common.V2.CoreServices
{
    /// <summary>
    /// Provides access to a shared logger instance (that means all process using sidexis plug-in api will use the same log file)
    /// </summary>
    public interface ILoggerFactory
    {
        /// <summary>
        /// Returns a logger instance for the specified name (and repository name: sidexis).
        /// </summary>
        /// <param name="name">the name of the logger, should be a type full name.</param>
        /// <returns>An <see cref="ILogger"/> instance.</returns>
        /// <remarks>You need the Permission.ClientServices.Logging to call it.</remarks>
        ILogger GetLogger(string name);
        /// <summary>
        /// Returns a logger instance for the specified name and repository name.
        /// </summary>
        /// <param name="name">the name of the logger, should be a type full name.</param>
        /// <param name="repositoryName">The name of the repository. In Sidexis all logging operations are done for the sidexis repository.</param>
        /// <returns>An <see cref="ILogger"/> instance.</returns>
        /// <remarks>You need the Permission.ClientServices.Logging to call it.</remarks>
        ILogger GetLogger(string name, string repositoryName);
    }
}
