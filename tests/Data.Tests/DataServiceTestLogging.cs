using System;
using System.Collections.Generic;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace Data.Tests
{
    /// <summary>Test double: a logger that drops everything.</summary>
    internal sealed class NullLogger : ILogger
    {
        /// <summary>
        /// Every level reports disabled, so callers that check these flags skip building messages.
        /// </summary>
        public bool IsDebugEnabled => false;
        public bool IsErrorEnabled => false;
        public bool IsInfoEnabled => false;
        public bool IsWarnEnabled => false;
        public void Debug(object message, Exception exception) { }
        public void Debug(object message) { }
        public void DebugFormat(IFormatProvider provider, string format, params object[] args) { }
        public void DebugFormat(string format, object arg0, object arg1, object arg2) { }
        public void DebugFormat(string format, object arg0, object arg1) { }
        public void DebugFormat(string format, object arg0) { }
        public void DebugFormat(string format, params object[] args) { }
        public void Error(object message, Exception exception) { }
        public void Error(object message) { }
        public void ErrorFormat(IFormatProvider provider, string format, params object[] args) { }
        public void ErrorFormat(string format, object arg0, object arg1, object arg2) { }
        public void ErrorFormat(string format, object arg0, object arg1) { }
        public void ErrorFormat(string format, object arg0) { }
        public void ErrorFormat(string format, params object[] args) { }
        public void Info(object message, Exception exception) { }
        public void Info(object message) { }
        public void InfoFormat(IFormatProvider provider, string format, params object[] args) { }
        public void InfoFormat(string format, object arg0, object arg1, object arg2) { }
        public void InfoFormat(string format, object arg0, object arg1) { }
        public void InfoFormat(string format, object arg0) { }
        public void InfoFormat(string format, params object[] args) { }
        public void Warn(object message, Exception exception) { }
        public void Warn(object message) { }
        public void WarnFormat(IFormatProvider provider, string format, params object[] args) { }
        public void WarnFormat(string format, object arg0, object arg1, object arg2) { }
        public void WarnFormat(string format, object arg0, object arg1) { }
        public void WarnFormat(string format, object arg0) { }
        public void WarnFormat(string format, params object[] args) { }
    }

    /// <summary>Test double: hands out <see cref="NullLogger"/>s.</summary>
    internal sealed class NullLoggerService : ILoggerService
    {
        /// <summary>
        /// A new logger is returned on each call; the logger holds no state, so nothing needs
        /// caching.
        /// </summary>
        public ILogger GetLogger(string name) => new NullLogger();
        public ILogger GetLogger(Type type) => new NullLogger();
        public ILogger GetLogger(string name, string repositoryKey) => new NullLogger();
        public ILogger GetLogger(Type type, string repositoryKey) => new NullLogger();
        /// <summary>
        /// Encryption and repository setup are accepted and ignored, so code under test can call
        /// them without any logging configuration.
        /// </summary>
        public void EnableLogEncryption(IEnumerable<string> fileAppenders, string logEncryptionCertificate = null, IEnumerable<string> pinnedCertificateNames = null) { }
        /// <summary>
        /// 5242880 bytes = 5 × 1024 × 1024, i.e. 5 MiB per file.
        /// </summary>
        public void ConfigureRepository(string key, string relativeFileName, int maxSizeRollBackups = 100, long maxFileSizeInByte = 5242880, bool appendToTrace = false, LogLevel minLevel = LogLevel.Debug) { }
        /// <summary>
        /// Reports no default directory and refuses every directory change.
        /// </summary>
        public string GetLoggerDefaultOutputDirectory() => string.Empty;
        public bool SetLoggerOutputDirectory(string appenderName, string outputDir) => false;
    }
}
