using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using VelnoLin.Fundamentals.Logging.Log4net;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.Logging.Logging;
using Level = log4net.Core.Level;
using Logger = log4net.Repository.Hierarchy.Logger;
using LogManager = log4net.LogManager;

namespace VelnoLin.Fundamentals.Logging
{
    /// <summary>
    /// This is the default implementation for a logger provider.
    /// It creates log4net based loggers.
    /// The log4net configuration is andled bei the log4net class library.
    /// *Note* : <see cref="EnableLogEncryption"/> must be called each time your program is restarted
    /// in order that the log encryptor certificate is reloaded into the appenders.
    /// </summary>
    public class LoggerService : ILoggerService
    {
        /// <summary>
        /// The single instance is created on first use of the class, so the constructor's
        /// configuration step runs once per process.
        /// </summary>
        private static readonly LoggerService _instance = new LoggerService();

        public static LoggerService GetInstance()
        {
            return _instance;
        }

        private LoggerService()
        {
            // Loads log4net settings from the application configuration;
            // GetLoggerDefaultOutputDirectory and the appender lookups below depend on this having
            // run.
            XmlConfigurator.Configure();
        }

        /// <summary>
        /// Enables the log encryption <b>for all file appenders</b>.
        /// *Important* : This must be called after a program restart for the encryptor to be assigned to all file appenders.
        /// ** The <paramref name="fileAppenders"/> parameter must be valid or the input validation in the DoAppend implementations
        /// will start crashing. This validation happens in the DoAppend and not in this method because of the nature of how
        /// Log encryption is initialized.
        /// </summary>
        /// <param name="fileAppenders">
        /// Provide the file appender(s) you would like to use. These are defined in your config, and may also be user defined.
        /// </param>
        /// <param name="logEncryptionCertificate">The certificate key you would like to use. If null, it will log as usual.</param>
        /// <param name="pinnedCertificateNames">The allowed CertificateNames (Subject strings).</param>
        public void EnableLogEncryption(
                            IEnumerable<string> fileAppenders,
                            string logEncryptionCertificate = null,
                            IEnumerable<string> pinnedCertificateNames = null)
        {
            // A null certificate skips initialization, but the appenders still receive the
            // information event below.
            if (logEncryptionCertificate != null)
            {
                LogEncryptor.Initialize(logEncryptionCertificate, pinnedCertificateNames);
            }

            // Searches every repository, so an appender name matched in several repositories
            // receives the event once per match.
            var appenders = LogManager.GetAllRepositories()
                .SelectMany(r => r.GetAppenders())
                .Where(appender => fileAppenders.Contains(appender.Name))
                .ToList();

            foreach (var appender in appenders)
            {
                // The event goes straight to each matching appender, bypassing logger levels, so
                // it is written even when the root level would filter Info.
                appender.DoAppend(new log4net.Core.LoggingEvent(new log4net.Core.LoggingEventData
                {
                    TimeStamp = DateTime.Now,
                    LoggerName = typeof(LoggerService).FullName,
                    Level = Level.Info,
                    Message = LogEncryptor.GetEncryptionInformation()
                }));
            }
        }

        /// <summary>
        /// Gets a logger with the specified name
        /// </summary>
        public ILogger GetLogger(string name)
        {
            return new LoggerAdapter(LogManager.GetLogger(name));
        }

        /// <summary>
        /// Gets a logger with the specified type
        /// </summary>
        public ILogger GetLogger(Type type)
        {
            return new LoggerAdapter(LogManager.GetLogger(type));
        }

        /// <summary>
        /// Gets or creates a logger within the specified scope (defined by the scopeKey)
        /// </summary>
        /// <param name="name" type="string">The full name of the logger, e.g. My.fully.qualified.name or the full name of a class</param>
        /// <param name="repositoryKey" type="string">The scope with which the log calls with this name belongs to.</param>
        public ILogger GetLogger(string name, string repositoryKey)
        {
            return new LoggerAdapter(LogManager.GetLogger(repositoryKey, name));
        }

        /// <summary>
        /// Gets or creates a logger within the specified scope (defined by the scopeKey)
        /// </summary>
        /// <param name="type" type="Type">The type of the calling class</param>
        /// <param name="repositoryKey" type="string">The scope with which the log calls with this name belongs to.</param>
        public ILogger GetLogger(Type type, string repositoryKey)
        {
            return new LoggerAdapter(LogManager.GetLogger(repositoryKey, type));
        }

        /// <summary>
        /// Configures a repository. An existing repository with the same key is shut down and configured anew.
        /// </summary>
        /// <param name="relativeFileName"> The relative filepath (passed as "file" in the xml config) of the repository file appender.</param>
        public void ConfigureRepository(string key, string relativeFileName, int maxSizeRollBackups = 100, long maxFileSizeInByte = 5242880, bool appendToTrace = false, LogLevel minLevel = LogLevel.Debug)
        {
            // The variable holds a directory path, not an appender; new repository files are
            // placed relative to that folder.
            var defaultFileAppender = GetLoggerDefaultOutputDirectory();
            if (defaultFileAppender == null)
            {
                throw new Exception("Repository creation can only work if there is a default file appender with name OwsDefaultFileAppender configured in the log4net default configuration.");
            }
            
            // Lock the whole thing to ensure that no other thread can read/write repositories at the same time.
            var lockTaken = false;
            try
            {
                // Locking on this instance serialises reconfiguration, so two calls with the same
                // key cannot both create the repository or interleave shutdown and setup.
                Monitor.Enter(this, ref lockTaken);

                var repository = LogManager.GetAllRepositories().FirstOrDefault(loggerRepository => loggerRepository.Name == key);

                // Shutdown closes the old appenders, so reconfiguring a key replaces its output
                // instead of adding a second file appender.
                if (repository != null)
                {
                    repository.Shutdown();
                }
                else
                {
                    repository = LogManager.CreateRepository(key);
                }

                // The cast assumes every repository uses log4net's default Hierarchy type.
                var logRepository = (Hierarchy)repository;

                // With size rolling and the defaults, each file grows to 5242880 bytes (5 MiB) and
                // at most 100 backups are kept before the oldest is dropped.
                var fileAppender = new RollingFileAppender()
                {
                    File = Path.Combine(defaultFileAppender, relativeFileName),
                    AppendToFile = true,
                    RollingStyle = RollingFileAppender.RollingMode.Size,
                    MaxSizeRollBackups = maxSizeRollBackups,
                    MaxFileSize = maxFileSizeInByte,
                    StaticLogFileName = true,
                    Encoding = System.Text.Encoding.UTF8,
                    PreserveLogFileNameExtension = true,
                    Layout = new PatternLayout("%date %-20logger{3} [%-2thread] %-5level - %message%newline")
                };

                // Options must be activated before the appender is attached, otherwise the file is
                // not opened.
                fileAppender.ActivateOptions();
                logRepository.Root.AddAppender(fileAppender);

                if (appendToTrace)
                {
                    var tracer = new TraceAppender()
                    {
                        Layout = new PatternLayout("%date %-20logger{3} [%-2thread] %-5level - %message%newline")
                    };
                    tracer.ActivateOptions();
                    logRepository.Root.AddAppender(tracer);
                }

                // Any level not listed in ToLog4Net falls back to Error.
                logRepository.Root.Level = ToLog4Net(minLevel);

                // Marks the repository configured so log4net does not report it as unconfigured.
                logRepository.Configured = true;
            }
            finally
            {
                if (lockTaken) Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Maps the loglevel of VelnoLin to the loglevel of log4net.
        /// </summary>
        private static Level ToLog4Net(LogLevel minLevel)
        {
            switch (minLevel)
            {
                case LogLevel.Debug:
                    return Level.Debug;
                case LogLevel.Error:
                    return Level.Error;
                case LogLevel.Info:
                    return Level.Info;
                case LogLevel.None:
                    // None maps to All, so this setting logs every level rather than none.
                    return Level.All;
                case LogLevel.Warn:
                    return Level.Warn;
                default:
                    return Level.Error;
            }
        }

        /// <summary>
        /// Gets the log4net repository's default output directory, as it is configured in the log4net configuration and set in runtime.
        /// </summary>
        /// <returns>The output directory, e.g. C:\myapplication, or null if no appender with the name OwsDefaultFileAppender could be found.</returns>
        public string GetLoggerDefaultOutputDirectory()
        {
            // Only the default repository is searched, so this returns null until the
            // configuration defines a file appender with that name.
            var defaultFileAppender = LogManager.GetRepository().GetAppenders()
                .OfType<FileAppender>()
                .FirstOrDefault(fileAppender => fileAppender.Name == "OwsDefaultFileAppender");

            if (defaultFileAppender == null)
            {
                return null;
            }

            // Returns the folder only; for a file C:\app\log\main.log this gives C:\app\log.
            return System.IO.Path.GetDirectoryName(defaultFileAppender.File);
        }

        /// <summary>
        /// Changes the log output directory (as configured in log4NetCfg.xml) for a specific log4Net appender.
        /// *Important* This method will re-configure the log settings! See also the IApplicationContext.ChangeSessionId
        /// method.
        /// </summary>
        /// <param name="appenderName">The name of the appender. (For example, OwsDefaultFileAppender)</param>
        /// <param name="outputDir">
        /// The new output directory for the log file.
        /// (absolute path, for example: C:\myapplication\var, or {TMP}\${SESSION_ID})
        /// </param>
        /// <returns>
        /// True, if the appender was found and the file was changed, otherwise false.
        /// </returns>
        public bool SetLoggerOutputDirectory(string appenderName, string outputDir)
        {
            // Only the default repository is searched; appenders in repositories built by
            // ConfigureRepository are not moved.
            foreach (var appender in LogManager.GetRepository().GetAppenders())
            {
                var fileAppender = appender as FileAppender;

                if (fileAppender != null && appender.Name == appenderName)
                {
                    // The file name is kept and only the folder changes, so C:\a\main.log with
                    // outputDir D:\b becomes D:\b\main.log.
                    var logFileName = Path.GetFileName(fileAppender.File);
                    var newFile = Path.Combine(outputDir, logFileName);
                    fileAppender.File = newFile;
                    // Reactivation closes the current file and opens the new path; without it the
                    // appender keeps writing to the old file.
                    fileAppender.ActivateOptions();
                    return true;
                }
            }

            return false;
        }
    }
}
