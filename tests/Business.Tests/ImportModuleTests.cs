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
            // The file sits below a freshly named folder, so it cannot exist.
            var missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "scan.dcm");

            // No wizard: with nothing that exists, the import must not be handed on.
            var interpreter = new CommandLineInterpreter(null, null, new PatientManagementTests.NullLoggerService(), null, null, aggregator, null);
            // An empty command line reports nothing, so the single message asserted below comes
            // from the missing file alone.
            interpreter.Execute(new List<string>());
            interpreter.Execute(new List<string> { missing });

            var message = Assert.Single(messages);
            Assert.Contains(missing, message.Messages.Single());
        }

        [Fact]
        public void SupportedFileType_FollowsTheImportersExtensionsAndNames()
        {
            // The helper is built only for what its constructor sets up for the static
            // HasSupportedFileType, and the instance is dropped. Both importers list .png, so one
            // extension may come from more than one importer.
            new FileImportHelper(new FakeLocator(new[] { ".png", "DICOMDIR" }, new[] { ".png" }));

            // The upper-case name still matches .png, so extensions compare without regard to
            // case.
            Assert.True(FileImportHelper.HasSupportedFileType(@"C:\in\A.PNG", new string[0]));
            // DICOMDIR is listed by the importer as a whole file name, not as an extension.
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

                // The folder and a file inside it are both given, yet that file is listed only
                // once.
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

        /// <summary>
        /// Makes one fake importer per extension list given, in that order; no exporter is found
        /// for any format.
        /// </summary>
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
    }
}
