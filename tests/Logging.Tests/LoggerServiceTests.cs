using System;
using System.IO;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.Security.Common.DebugFeatures;
using Xunit;

namespace Logging.Tests
{
    /// <summary>
    /// Sets up log4net's default repository the way the program's configuration does: a file
    /// appender named OwsDefaultFileAppender, here in a temporary folder.
    /// </summary>
    public class DefaultFileAppenderFixture : IDisposable
    {
        /// <summary>
        /// The service is process-wide, and its loggers write into log4net's default repository
        /// that this fixture configures.
        /// </summary>
        public DefaultFileAppenderFixture()
        {
            Service = LoggerService.GetInstance();
            // A fresh folder per run keeps files of earlier runs out of what the tests read.
            Directory = Path.Combine(Path.GetTempPath(), "LoggingTests-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(Directory);

            // ImmediateFlush and MinimalLock let the tests read main.log right after a write while
            // the appender stays configured.
            var appender = new FileAppender
            {
                Name = "OwsDefaultFileAppender",
                File = Path.Combine(Directory, "main.log"),
                AppendToFile = true,
                ImmediateFlush = true,
                LockingModel = new FileAppender.MinimalLock(),
                Layout = new PatternLayout("%date %logger %-5level - %message%newline")
            };
            // The options set above take effect only here, when the appender opens its file.
            appender.ActivateOptions();
            BasicConfigurator.Configure(LogManager.GetRepository(), appender);
        }

        public LoggerService Service { get; }

        public string Directory { get; }

        public void Dispose()
        {
            // Resetting removes this fixture's appender from the default repository again.
            LogManager.GetRepository().ResetConfiguration();
        }
    }

    /// <summary>
    /// log4net repositories and the logger service are process-wide. All tests in this collection
    /// share one fixture and never run in parallel.
    /// </summary>
    [CollectionDefinition("log4net", DisableParallelization = true)]
    public class Log4netCollection : ICollectionFixture<DefaultFileAppenderFixture>
    {
    }

    [Collection("log4net")]
    public class LoggerServiceTests
    {
        private readonly DefaultFileAppenderFixture _fixture;

        public LoggerServiceTests(DefaultFileAppenderFixture fixture)
        {
            _fixture = fixture;
        }

        private static string ReadAll(string path)
        {
            // The appender may hold the file for writing, so the reader must allow shared write
            // and delete access or opening would fail.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void LoggerFromServiceWritesTheLineToTheDefaultFileAppender()
        {
            ILogger logger = LoggerService.GetInstance().GetLogger(typeof(LoggerServiceTests));

            logger.Info("Patient list loaded in 42 ms");

            var text = ReadAll(Path.Combine(_fixture.Directory, "main.log"));
            // The layout is logger name, level padded to five characters ("INFO "), " - " and the
            // message. The date is left out of the check.
            Assert.Contains("Logging.Tests.LoggerServiceTests INFO  - Patient list loaded in 42 ms", text);
        }

        [Fact]
        public void DefaultOutputDirectoryIsTheFolderOfTheDefaultFileAppender()
        {
            // The service reports the folder without a trailing separator, so the expected path is
            // trimmed the same way.
            Assert.Equal(
                Path.GetFullPath(_fixture.Directory).TrimEnd(Path.DirectorySeparatorChar),
                _fixture.Service.GetLoggerDefaultOutputDirectory());
        }

        [Fact]
        public void RepositoryWritesOnlyLevelsAtOrAboveItsMinimumLevel()
        {
            // With Warn as the minimum, Info is dropped while Warn and Error are written.
            _fixture.Service.ConfigureRepository("LoggingTests.Warn", "warn-repo.log", minLevel: LogLevel.Warn);
            var logger = _fixture.Service.GetLogger("Repo.Logger", "LoggingTests.Warn");

            logger.Info("info entry below minimum");
            logger.Warn("warn entry at minimum");
            logger.Error("error entry above minimum");

            Assert.False(logger.IsInfoEnabled);
            var text = ReadAll(Path.Combine(_fixture.Directory, "warn-repo.log"));
            Assert.DoesNotContain("info entry below minimum", text);
            Assert.Contains("warn entry at minimum", text);
            Assert.Contains("error entry above minimum", text);
        }

        [Fact]
        public void RepositoryWithLevelNoneWritesEveryLevel()
        {
            // Level None sets no threshold, so even Debug is written.
            _fixture.Service.ConfigureRepository("LoggingTests.None", "none-repo.log", minLevel: LogLevel.None);
            var logger = _fixture.Service.GetLogger(typeof(LoggerServiceTests), "LoggingTests.None");

            logger.Debug("debug entry with level none");

            Assert.True(logger.IsDebugEnabled);
            Assert.Contains("debug entry with level none", ReadAll(Path.Combine(_fixture.Directory, "none-repo.log")));
        }

        [Fact]
        public void ReconfiguringARepositoryMovesItsOutputToTheNewFile()
        {
            _fixture.Service.ConfigureRepository("LoggingTests.Swap", "swap-first.log");
            // Configuring the same repository again moves its output. The first file is still
            // readable but gets no later entries.
            _fixture.Service.ConfigureRepository("LoggingTests.Swap", "swap-second.log");
            var logger = _fixture.Service.GetLogger("Swap.Logger", "LoggingTests.Swap");

            logger.Info("entry after reconfiguration");

            Assert.Contains("entry after reconfiguration", ReadAll(Path.Combine(_fixture.Directory, "swap-second.log")));
            Assert.DoesNotContain("entry after reconfiguration", ReadAll(Path.Combine(_fixture.Directory, "swap-first.log")));
        }

        [Fact]
        public void SetLoggerOutputDirectoryMovesTheNamedAppendersFile()
        {
            var otherDirectory = Path.Combine(_fixture.Directory, "moved");
            Directory.CreateDirectory(otherDirectory);
            try
            {
                // Returns true because an appender of that name exists and its file now lies in
                // the new folder.
                Assert.True(_fixture.Service.SetLoggerOutputDirectory("OwsDefaultFileAppender", otherDirectory));

                _fixture.Service.GetLogger("Moved.Logger").Warn("entry in the moved file");

                Assert.Contains("entry in the moved file", ReadAll(Path.Combine(otherDirectory, "main.log")));
            }
            finally
            {
                // The appender is shared with the other tests of the collection, so its folder is
                // restored even if the test fails.
                _fixture.Service.SetLoggerOutputDirectory("OwsDefaultFileAppender", _fixture.Directory);
            }
        }

        /// <summary>
        /// The encryptor's state lasts for the whole process, so both phases are checked in this
        /// one test: before EnableLogEncryption, and after it without a usable certificate.
        /// </summary>
        [Fact]
        public void MarkedFragmentsAreRefusedBeforeSetupAndHiddenWithoutAValidCertificate()
        {
            var logger = _fixture.Service.GetLogger("Encryption.Logger");

            // Before EnableLogEncryption, a message with a fragment marked by [[ ]] throws rather
            // than being written.
            Assert.Throws<InvalidOperationException>(() => logger.Info("Patient [[ Jane Doe ]] opened"));

            // The names match no certificate, so no valid encryption certificate can be found.
            OwsDebugFeatureManager.GetInstance().Initialize("LoggingTests.NoDebugCertificate", new string[0]);
            _fixture.Service.EnableLogEncryption(new[] { "OwsDefaultFileAppender" }, "LoggingTests.NoSuchCertificate", new string[0]);
            // Enabled without a certificate, a marked fragment is written as "[hidden]", and a
            // warning line is logged as well.
            logger.Info("Patient [[ Jane Doe ]] opened");

            var text = ReadAll(Path.Combine(_fixture.Directory, "main.log"));
            Assert.Contains("No valid log encryption certificate found. No logging of sensitive data possible.", text);
            Assert.Contains("Patient [hidden] opened", text);
            Assert.DoesNotContain("Jane Doe", text);
        }

        [Fact]
        public void SetLoggerOutputDirectoryReturnsFalseForAnUnknownAppender()
        {
            // An unknown appender name gives false rather than an exception.
            Assert.False(_fixture.Service.SetLoggerOutputDirectory("NoSuchAppender", _fixture.Directory));
        }
    }
}
