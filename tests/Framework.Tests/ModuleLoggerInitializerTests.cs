using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.ModuleLogging;
using Xunit;

namespace Framework.Tests
{
    public class ModuleLoggerInitializerTests
    {
        [Fact]
        public void Initialize_LogsEveryModuleThatGetsReadyOrFails_Once()
        {
            var log = new RecordingLoggerService();
            var service = new ModuleInitializationService();
            var initializer = new ModuleLoggerInitializer(log, new ModuleCatalog(), service);

            initializer.Initialize();
            // A second Initialize must not subscribe again, or 'Core' would be logged twice.
            initializer.Initialize();

            using (var container = new OwsContainer())
            {
                service.RegisterForStage(GetType(), "Core", 0, false);
                service.Initialize(container);

                // Clearing keeps Core out of the second run, so its line can only come from the
                // first.
                service.ClearRegistrations();
                // Without a failure handler Initialize rethrows. This run does not throw because
                // the initializer handles the failure and logs it.
                service.RegisterForStage(GetType(), "Broken", 0, false, onModuleInitialize: c => throw new InvalidOperationException("boom"));
                service.Initialize(container);
            }

            Assert.Equal(1, log.Entries.Count(e => e == "Info: Module 'Core' initialized."));
            var error = log.Entries.Single(e => e.StartsWith("Error:"));
            // RecordingLogger.Write adds the exception message after a space.
            Assert.Equal("Error: Initialization of module 'Broken' failed. boom", error);
        }

        /// <summary>
        /// Every logger returned writes into the same list whatever its name, so entries from all
        /// loggers are checked together.
        /// </summary>
        private sealed class RecordingLoggerService : ILoggerService
        {
            public List<string> Entries { get; } = new List<string>();

            public ILogger GetLogger(string name) => new RecordingLogger(Entries);

            public ILogger GetLogger(Type type) => new RecordingLogger(Entries);

            public ILogger GetLogger(string name, string repositoryKey) => new RecordingLogger(Entries);

            public ILogger GetLogger(Type type, string repositoryKey) => new RecordingLogger(Entries);

            /// <summary>
            /// The configuration members do nothing; the test only reads what the loggers write.
            /// </summary>
            public void EnableLogEncryption(IEnumerable<string> fileAppenders, string logEncryptionCertificate = null, IEnumerable<string> pinnedCertificateNames = null)
            {
            }

            public void ConfigureRepository(string key, string relativeFileName, int maxSizeRollBackups = 100, long maxFileSizeInByte = 5242880, bool appendToTrace = false, LogLevel minLevel = LogLevel.Debug)
            {
            }

            public string GetLoggerDefaultOutputDirectory() => null;

            public bool SetLoggerOutputDirectory(string appenderName, string outputDir) => false;
        }
    }
    internal sealed class RecordingLogger : ILogger
    {
        private readonly List<string> _entries;

        public RecordingLogger(List<string> entries)
        {
            _entries = entries;
        }

        public bool IsDebugEnabled => true;
        public bool IsErrorEnabled => true;
        public bool IsInfoEnabled => true;
        public bool IsWarnEnabled => true;

        private void Write(string level, object message, Exception exception = null)
        {
            // The lock is on the list because several RecordingLogger instances share it.
            lock (_entries)
            {
                // Produces entries such as "Info: Module 'Core' initialized." or "Error: ...
                // failed. boom" when an exception is passed.
                _entries.Add($"{level}: {message}{(exception != null ? " " + exception.Message : string.Empty)}");
            }
        }

        public void Debug(object message, Exception exception) => Write("Debug", message, exception);
        public void Debug(object message) => Write("Debug", message);
        /// <summary>
        /// The provider is ignored, so formatting follows the current culture.
        /// </summary>
        public void DebugFormat(IFormatProvider provider, string format, params object[] args) => Write("Debug", string.Format(format, args));
        public void DebugFormat(string format, object arg0, object arg1, object arg2) => Write("Debug", string.Format(format, arg0, arg1, arg2));
        public void DebugFormat(string format, object arg0, object arg1) => Write("Debug", string.Format(format, arg0, arg1));
        public void DebugFormat(string format, object arg0) => Write("Debug", string.Format(format, arg0));
        public void DebugFormat(string format, params object[] args) => Write("Debug", string.Format(format, args));
        public void Error(object message, Exception exception) => Write("Error", message, exception);
        public void Error(object message) => Write("Error", message);
        public void ErrorFormat(IFormatProvider provider, string format, params object[] args) => Write("Error", string.Format(format, args));
        public void ErrorFormat(string format, object arg0, object arg1, object arg2) => Write("Error", string.Format(format, arg0, arg1, arg2));
        public void ErrorFormat(string format, object arg0, object arg1) => Write("Error", string.Format(format, arg0, arg1));
        public void ErrorFormat(string format, object arg0) => Write("Error", string.Format(format, arg0));
        public void ErrorFormat(string format, params object[] args) => Write("Error", string.Format(format, args));
        public void Info(object message, Exception exception) => Write("Info", message, exception);
        public void Info(object message) => Write("Info", message);
        public void InfoFormat(IFormatProvider provider, string format, params object[] args) => Write("Info", string.Format(format, args));
        public void InfoFormat(string format, object arg0, object arg1, object arg2) => Write("Info", string.Format(format, arg0, arg1, arg2));
        public void InfoFormat(string format, object arg0, object arg1) => Write("Info", string.Format(format, arg0, arg1));
        public void InfoFormat(string format, object arg0) => Write("Info", string.Format(format, arg0));
        public void InfoFormat(string format, params object[] args) => Write("Info", string.Format(format, args));
        public void Warn(object message, Exception exception) => Write("Warn", message, exception);
        public void Warn(object message) => Write("Warn", message);
        public void WarnFormat(IFormatProvider provider, string format, params object[] args) => Write("Warn", string.Format(format, args));
        public void WarnFormat(string format, object arg0, object arg1, object arg2) => Write("Warn", string.Format(format, arg0, arg1, arg2));
        public void WarnFormat(string format, object arg0, object arg1) => Write("Warn", string.Format(format, arg0, arg1));
        public void WarnFormat(string format, object arg0) => Write("Warn", string.Format(format, arg0));
        public void WarnFormat(string format, params object[] args) => Write("Warn", string.Format(format, args));
    }
}
