using System;
using System.Collections.Generic;

namespace VelnoLin.Fundamentals.Logging.Contracts
{
    /// <summary>
    /// Hands out the program's loggers and controls where and how they write.
    /// </summary>
    public interface ILoggerService
    {
        /// <summary>
        /// Gets a logger with the specified name.
        /// </summary>
        ILogger GetLogger(string name);

        /// <summary>
        /// Gets a logger named after the specified type.
        /// </summary>
        ILogger GetLogger(Type type);

        /// <summary>
        /// Gets or creates a logger within the repository of the given key.
        /// </summary>
        ILogger GetLogger(string name, string repositoryKey);

        /// <summary>
        /// Gets or creates a logger within the repository of the given key.
        /// </summary>
        ILogger GetLogger(Type type, string repositoryKey);

        /// <summary>
        /// Enables the log encryption for the named file appenders.
        /// </summary>
        void EnableLogEncryption(IEnumerable<string> fileAppenders, string logEncryptionCertificate = null, IEnumerable<string> pinnedCertificateNames = null);

        /// <summary>
        /// Configures a repository with its own rolling log file.
        /// </summary>
        void ConfigureRepository(string key, string relativeFileName, int maxSizeRollBackups = 100, long maxFileSizeInByte = 5242880, bool appendToTrace = false, LogLevel minLevel = LogLevel.Debug);

        /// <summary>
        /// Gets the directory of the default file appender, or null if there is none.
        /// </summary>
        string GetLoggerDefaultOutputDirectory();

        /// <summary>
        /// Moves the file of the named appender into another directory.
        /// </summary>
        bool SetLoggerOutputDirectory(string appenderName, string outputDir);
    }
}
