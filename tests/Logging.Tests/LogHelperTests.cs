using System;
using System.Linq;
using Evvovik.Quatato.Utilities;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using Xunit;

namespace Logging.Tests
{
    [Collection("log4net")]
    public class LogHelperTests
    {
        private readonly MemoryAppender _memory = new MemoryAppender();
        private readonly ILog _log;

        public LogHelperTests()
        {
            // Each test gets a fresh class instance and its own repository. The memory appender
            // then sees only this test's events, although log4net repositories live for the whole
            // process.
            var repositoryName = "LogHelperTests-" + Guid.NewGuid().ToString("N");
            var repository = LogManager.CreateRepository(repositoryName);
            BasicConfigurator.Configure(repository, _memory);
            _log = LogManager.GetLogger(repositoryName, "Quatato");
        }

        [Fact]
        public void WithoutFlagsOnlyTheMessageIsLogged()
        {
            var exception = new InvalidOperationException("texture upload failed");

            // LogException returns the exception it was given, so it can be used directly in a
            // throw.
            var returned = LogHelper.LogException(exception, _log, ExceptionLoggingFlags.None);

            Assert.Same(exception, returned);
            var entry = _memory.GetEvents().Single();
            Assert.Equal(Level.Error, entry.Level);
            Assert.Equal("texture upload failed", entry.RenderedMessage);
            // Without IncludeExceptionDetails only the message is logged, and no exception object
            // is attached.
            Assert.Null(entry.ExceptionObject);
        }

        [Fact]
        public void AppendStackTraceAddsAStackTraceEntryBeforeTheAdditionalMessages()
        {
            var exception = new InvalidOperationException("volume not loaded");

            LogHelper.LogException(exception, _log, Level.Warn,
                ExceptionLoggingFlags.IncludeExceptionDetails | ExceptionLoggingFlags.AppendStackTrace,
                "scene: axial", "zoom: 2");

            var entries = _memory.GetEvents();
            // One entry for the exception, one for the stack trace, and one for each additional
            // message: 1 + 1 + 2 = 4.
            Assert.Equal(4, entries.Length);
            Assert.All(entries, e => Assert.Equal(Level.Warn, e.Level));
            Assert.Same(exception, entries[0].ExceptionObject);
            // Only the marker is checked because the trace lines after it vary.
            Assert.StartsWith("\r\n-- StackTrace --\r\n", entries[1].RenderedMessage);
            Assert.Equal("scene: axial", entries[2].RenderedMessage);
            Assert.Equal("zoom: 2", entries[3].RenderedMessage);
        }
    }
}
