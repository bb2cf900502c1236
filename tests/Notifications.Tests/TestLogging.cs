using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace Notifications.Tests
{
    /// <summary>
    /// Collects what the code under test logs, so a failing test can show it.
    /// </summary>
    internal sealed class TestLoggerService : ILoggerService
    {
        /// <summary>
        /// All loggers from this service write into this one queue; it is concurrent because the
        /// code under test may log from several threads.
        /// </summary>
        public ConcurrentQueue<string> Entries { get; } = new ConcurrentQueue<string>();

        public ILogger GetLogger(string name) => new TestLogger(name, Entries);

        public ILogger GetLogger(Type type) => GetLogger(type.FullName);

        /// <summary>
        /// The repository key is ignored, so every logger writes into the same Entries.
        /// </summary>
        public ILogger GetLogger(string name, string repositoryKey) => GetLogger(name);

        public ILogger GetLogger(Type type, string repositoryKey) => GetLogger(type);

        /// <summary>
        /// Configuration calls do nothing here.
        /// </summary>
        public void EnableLogEncryption(IEnumerable<string> fileAppenders, string logEncryptionCertificate = null, IEnumerable<string> pinnedCertificateNames = null)
        {
        }

        public void ConfigureRepository(string key, string relativeFileName, int maxSizeRollBackups = 100, long maxFileSizeInByte = 5242880, bool appendToTrace = false, LogLevel minLevel = LogLevel.Debug)
        {
        }

        /// <summary>
        /// Reports no output directory, and the output directory can never be changed.
        /// </summary>
        public string GetLoggerDefaultOutputDirectory() => null;

        public bool SetLoggerOutputDirectory(string appenderName, string outputDir) => false;

        /// <summary>
        /// Joins the entries one per line so a failing test can print the whole log.
        /// </summary>
        public string Dump() => string.Join(Environment.NewLine, Entries);
    }

    /// <summary>
    /// Every level is enabled, so every message is formatted and kept.
    /// </summary>
    internal sealed class TestLogger : ILogger
    {
        private readonly string _name;
        private readonly ConcurrentQueue<string> _entries;

        public TestLogger(string name, ConcurrentQueue<string> entries)
        {
            _name = name;
            _entries = entries;
        }

        public bool IsDebugEnabled => true;
        public bool IsErrorEnabled => true;
        public bool IsInfoEnabled => true;
        public bool IsWarnEnabled => true;

        /// <summary>
        /// Builds "LEVEL name: message", with the exception appended after a space when one is
        /// given; Write("WARN", "x") on a logger named "A" gives "WARN A: x".
        /// </summary>
        private void Write(string level, object message, Exception exception = null) =>
            _entries.Enqueue($"{level} {_name}: {message}{(exception != null ? " " + exception : string.Empty)}");

        /// <summary>
        /// A format string that does not fit its arguments is logged as it stands instead of
        /// throwing, so logging cannot fail a test.
        /// </summary>
        private void WriteFormat(string level, string format, params object[] args)
        {
            try { Write(level, string.Format(format, args)); }
            catch (FormatException) { Write(level, format); }
        }

        public void Debug(object message, Exception exception) => Write("DEBUG", message, exception);
        public void Debug(object message) => Write("DEBUG", message);
        /// <summary>
        /// The format provider is ignored; string.Format uses the current culture.
        /// </summary>
        public void DebugFormat(IFormatProvider provider, string format, params object[] args) => WriteFormat("DEBUG", format, args);
        public void DebugFormat(string format, object arg0, object arg1, object arg2) => WriteFormat("DEBUG", format, arg0, arg1, arg2);
        public void DebugFormat(string format, object arg0, object arg1) => WriteFormat("DEBUG", format, arg0, arg1);
        public void DebugFormat(string format, object arg0) => WriteFormat("DEBUG", format, arg0);
        public void DebugFormat(string format, params object[] args) => WriteFormat("DEBUG", format, args);
        public void Error(object message, Exception exception) => Write("ERROR", message, exception);
        public void Error(object message) => Write("ERROR", message);
        public void ErrorFormat(IFormatProvider provider, string format, params object[] args) => WriteFormat("ERROR", format, args);
        public void ErrorFormat(string format, object arg0, object arg1, object arg2) => WriteFormat("ERROR", format, arg0, arg1, arg2);
        public void ErrorFormat(string format, object arg0, object arg1) => WriteFormat("ERROR", format, arg0, arg1);
        public void ErrorFormat(string format, object arg0) => WriteFormat("ERROR", format, arg0);
        public void ErrorFormat(string format, params object[] args) => WriteFormat("ERROR", format, args);
        public void Info(object message, Exception exception) => Write("INFO", message, exception);
        public void Info(object message) => Write("INFO", message);
        public void InfoFormat(IFormatProvider provider, string format, params object[] args) => WriteFormat("INFO", format, args);
        public void InfoFormat(string format, object arg0, object arg1, object arg2) => WriteFormat("INFO", format, arg0, arg1, arg2);
        public void InfoFormat(string format, object arg0, object arg1) => WriteFormat("INFO", format, arg0, arg1);
        public void InfoFormat(string format, object arg0) => WriteFormat("INFO", format, arg0);
        public void InfoFormat(string format, params object[] args) => WriteFormat("INFO", format, args);
        public void Warn(object message, Exception exception) => Write("WARN", message, exception);
        public void Warn(object message) => Write("WARN", message);
        public void WarnFormat(IFormatProvider provider, string format, params object[] args) => WriteFormat("WARN", format, args);
        public void WarnFormat(string format, object arg0, object arg1, object arg2) => WriteFormat("WARN", format, arg0, arg1, arg2);
        public void WarnFormat(string format, object arg0, object arg1) => WriteFormat("WARN", format, arg0, arg1);
        public void WarnFormat(string format, object arg0) => WriteFormat("WARN", format, arg0);
        public void WarnFormat(string format, params object[] args) => WriteFormat("WARN", format, args);
    }
}
