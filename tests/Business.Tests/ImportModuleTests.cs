using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evvovik.ImportModule;
using Evvovik.ImportModule.Helper;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Events;
using Xunit;

namespace Business.Tests
{
    public class ImportModuleTests
    {
        [Fact]
        public void CommandLineImport_OfMissingFiles_ReportsThemAndImportsNothing()
        {
            var aggregator = new OwsEventAggregator();
            var messages = new List<ConfirmMessage>();
            aggregator.GetEvent<ConfirmMessageEvent>().Subscribe(messages.Add, true);
            var missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "scan.dcm");

            // No wizard: with nothing that exists, the import must not be handed on.
            var interpreter = new CommandLineInterpreter(null, null, new NullLoggerService(), null, null, aggregator, null);
            interpreter.Execute(new List<string>());
            interpreter.Execute(new List<string> { missing });

            var message = Assert.Single(messages);
            Assert.Contains(missing, message.Messages.Single());
        }

        [Fact]
        public void SupportedFileType_FollowsTheImportersExtensionsAndNames()
        {
            new FileImportHelper(new FakeLocator(new[] { ".png", "DICOMDIR" }, new[] { ".png" }));

            Assert.True(FileImportHelper.HasSupportedFileType(@"C:\in\A.PNG", new string[0]));
            Assert.True(FileImportHelper.HasSupportedFileType(@"C:\in\DICOMDIR", new string[0]));
            Assert.False(FileImportHelper.HasSupportedFileType(@"C:\in\notes.txt", new[] { @"C:\in\notes.txt" }));
            // Without a DICOM importer, a file without extension is taken only from a dropped folder.
            Assert.False(FileImportHelper.HasSupportedFileType(@"C:\in\IM0001", new[] { @"C:\in\IM0001" }));
            Assert.True(FileImportHelper.HasSupportedFileType(@"C:\in\IM0001", new[] { @"C:\in" }));
        }

        [Fact]
        public void FlattenDirectories_ListsAllFilesBelowAFolderOnce()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            try
            {
                var top = Path.Combine(folder, "a.png");
                var nested = Path.Combine(folder, "sub", "b.dcm");
                File.WriteAllText(top, "x");
                File.WriteAllText(nested, "y");

                var files = FileImportHelper.FlattenDirectories(new[] { folder, top });

                Assert.Equal(2, files.Count);
                Assert.Contains(top, files);
                Assert.Contains(nested, files);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        private sealed class FakeLocator : IImporterExporterLocator
        {
            public FakeLocator(params IEnumerable<string>[] extensionsPerImporter)
            {
                Importers = extensionsPerImporter.Select(extensions => (IMediaFileImporter)new FakeImporter(extensions.ToList())).ToList();
            }

            public IEnumerable<IMediaFileImporter> Importers { get; }

            public object GetExporter(string formatExtension) => null;
        }

        private sealed class FakeImporter : IMediaFileImporter
        {
            private readonly List<string> _extensions;

            public FakeImporter(List<string> extensions)
            {
                _extensions = extensions;
            }

            public bool CanFilesBeDirectoryMonitored => false;

            public List<string> GetSupportedFileExtensions() => _extensions;

            public IMediaInfoSource TryGatherMedia(IStreamProvider streamProvider) => null;
        }

        private sealed class NullLoggerService : ILoggerService
        {
            public ILogger GetLogger(string name) => new NullLogger();
            public ILogger GetLogger(Type type) => new NullLogger();
            public ILogger GetLogger(string name, string repositoryKey) => new NullLogger();
            public ILogger GetLogger(Type type, string repositoryKey) => new NullLogger();
            public void EnableLogEncryption(IEnumerable<string> fileAppenders, string logEncryptionCertificate = null, IEnumerable<string> pinnedCertificateNames = null) { }
            public void ConfigureRepository(string key, string relativeFileName, int maxSizeRollBackups = 100, long maxFileSizeInByte = 5242880, bool appendToTrace = false, LogLevel minLevel = LogLevel.Debug) { }
            public string GetLoggerDefaultOutputDirectory() => string.Empty;
            public bool SetLoggerOutputDirectory(string appenderName, string outputDir) => false;
        }

        private sealed class NullLogger : ILogger
        {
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
    }
}
