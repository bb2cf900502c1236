using System;
using System.IO;
using Evvovik.MediaImExport.FileImport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Tools.MediaFileIO;
using Xunit;

namespace Data.Tests
{
    public class MediaImExportTests
    {
        /// <summary>
        /// This serves a file on disk and opens a new read-only stream on every call.
        /// </summary>
        private sealed class FileStreamProvider : IStreamProvider
        {
            public FileStreamProvider(string filepath)
            {
                Filepath = filepath;
            }

            public string Filepath { get; }

            public string Filename => Path.GetFileName(Filepath);

            public string Extension => Path.GetExtension(Filepath);

            public Stream ProvideStream() => File.OpenRead(Filepath);
        }

        private static string WriteDicom(Action<DicomWriter> fill)
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dcm");
            using (var writer = new DicomWriter())
            {
                fill(writer);
                writer.SaveToFile(file);
            }

            return file;
        }

        [Fact]
        public void Single_frame_import_leaves_multi_frame_dicoms_to_other_importers()
        {
            var singleFrame = WriteDicom(writer =>
            {
                // Both files carry the same SOP class UID, so only the frame count separates them.
                writer.SetStringValue(0x0008, 0x0016, "1.2.840.10008.5.1.4.1.1.1.3");
                writer.DicomImaging.NumberOfFrames = 1;
            });
            var multiFrame = WriteDicom(writer =>
            {
                writer.SetStringValue(0x0008, 0x0016, "1.2.840.10008.5.1.4.1.1.1.3");
                writer.DicomImaging.NumberOfFrames = 3;
            });
            try
            {
                var importer = new DicomSingleFrameFileImporter(null, new NullLoggerService(), null);

                // The single frame is taken up (here as a failed entry, it has no pixel data); the
                // multi-frame file of the same kind is not this importer's.
                Assert.NotNull(importer.TryGetMediaInfo(new FileStreamProvider(singleFrame)));
                // For a multi-frame file the importer returns null rather than throwing, which
                // leaves the file to other importers.
                Assert.Null(importer.TryGetMediaInfo(new FileStreamProvider(multiFrame)));
            }
            finally
            {
                // Both files are deleted even when an assertion fails.
                File.Delete(singleFrame);
                File.Delete(multiFrame);
            }
        }
    }
}
