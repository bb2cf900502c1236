using System;
using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using VelnoLin.Fundamentals.Logging.Log4net;
using Xunit;

namespace Logging.Tests
{
    [Collection("log4net")]
    public class LoggerAdapterTests
    {
        private readonly MemoryAppender _memory = new MemoryAppender();
        private readonly LoggerAdapter _adapter;

        public LoggerAdapterTests()
        {
            // A repository per test instance keeps other tests' events out of _memory.
            var repositoryName = "LoggerAdapterTests-" + Guid.NewGuid().ToString("N");
            var repository = LogManager.CreateRepository(repositoryName);
            BasicConfigurator.Configure(repository, _memory);
            _adapter = new LoggerAdapter(LogManager.GetLogger(repositoryName, "Adapter"));
        }

        [Fact]
        public void ErrorWithExceptionPassesTheExceptionOnUnchanged()
        {
            var exception = new InvalidOperationException("disk full");

            _adapter.Error("Saving failed", exception);

            var entry = _memory.GetEvents().Single();
            Assert.Equal(Level.Error, entry.Level);
            Assert.Equal("Saving failed", entry.RenderedMessage);
            Assert.Same(exception, entry.ExceptionObject);
        }

        [Fact]
        public void FormatOverloadsWriteTheFormattedText()
        {
            // Composite formatting fills {0} with 3 and {1} with 7.
            _adapter.WarnFormat("{0} of {1} files copied", 3, 7);

            Assert.Equal("3 of 7 files copied", _memory.GetEvents().Single().RenderedMessage);
        }

        [Fact]
        public void MalformedFormatThrowsInTheAdapterAndWritesNothing()
        {
            // "{1}" needs two arguments but gets one. The adapter throws before anything reaches
            // log4net, so no event is recorded.
            Assert.Throws<FormatException>(() => _adapter.DebugFormat("{1}", "only one argument"));

            Assert.Empty(_memory.GetEvents());
        }
    }
}
