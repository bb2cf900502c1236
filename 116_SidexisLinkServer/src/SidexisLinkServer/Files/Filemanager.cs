/*
 * Writes image streams or copies of files into a temp folder under PNG-named files, and derives
 * file names from remote and local URIs. The static _tempFolder is set by Init. If Init was never
 * called, CheckValidTempFolder falls back to a default folder under the system temp path, and it
 * creates the folder when missing. Generated names join a millisecond timestamp with the values
 * taken as patientId and mediaId, and GetPreviewFileNameFromLocalUri cuts those two back out of
 * such a name. The stream overloads close and dispose the caller's stream after copying.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace SidexisLinkServer.Files
{
    public class Filemanager
    {
        private static string _tempFolder;

        public static void Init(string tempFolderName)
        {
            _tempFolder = Path.Combine(Path.GetTempPath(), tempFolderName);
            CheckValidTempFolder();
        }

        public static async Task<string> SavePreviewImageToTempFolder(MemoryStream imageData, string imageUri)
        {
            // An empty stream creates no file, and the caller gets an empty string instead of a
            // path.
            if (imageData.Length == 0)
            {
                return string.Empty;
            }

            CheckValidTempFolder();
            string uniqueFileName = GetUniqueFilename(imageUri);
            // GetUniqueFilename already returns an absolute path inside _tempFolder, and
            // Path.Combine returns a rooted second argument unchanged, so filePath equals that
            // path.
            string filePath = Path.Combine(_tempFolder, uniqueFileName);

            using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                // CopyToAsync copies from the stream's current position, so a stream left at its
                // end produces an empty file.
                await imageData.CopyToAsync(fs);
                fs.Flush();
            }

            imageData.Close();
            imageData.Dispose();

            return filePath;
        }

        public static string SavePreviewImageToTempFolder(string sourceFile, string imageUri)
        {
            if (string.IsNullOrEmpty(sourceFile) || string.IsNullOrEmpty(imageUri))
            {
                return string.Empty;
            }

            CheckValidTempFolder();
            // A URI with too few segments throws here, outside the try below, and is not turned
            // into an empty string.
            string uniqueFileName = GetUniqueFilename(imageUri);
            string filePath = Path.Combine(_tempFolder, uniqueFileName);

            try
            {
                // The target is overwritten, and any copy failure, such as a missing source or a
                // locked target, returns an empty string.
                File.Copy(sourceFile, filePath, true);
            }
            catch
            {
                return string.Empty;
            }

            return filePath;
        }

        public static string SaveImageToTempFolder(MemoryStream imageData, string patientId, string mediaId)
        {
            // "FFF" drops trailing zeros, so 120 ms becomes "12" and 0 ms adds nothing to the
            // stamp.
            var datestring = DateTime.Now.ToString("yyyyMMddHHmmssFFF");
            var fileName = datestring + "_" + patientId + "_" + mediaId + ".PNG";
            string filePath = Path.Combine(_tempFolder, fileName);

            CheckValidTempFolder();

            using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                imageData.CopyTo(fs);
                fs.Flush();
            }

            imageData.Close();
            imageData.Dispose();

            return filePath;
        }

        public static string GetPreviewFileNameFromUri(string previewUri)
        {
            string fileName = string.Empty;
            if (string.IsNullOrEmpty(previewUri))
            {
                return fileName;
            }

            fileName = Path.GetFileName(previewUri);
            // Example: ".../abc123?size=small" gives the file name "abc123?size=small", which
            // splits into "abc123" and "size=small" and returns "abc123.PNG". Without a '?', the
            // name is returned unchanged.
            var fileNameParts = fileName.Split('?');
            if (fileNameParts.Length < 2)
            {
                return fileName;
            }

            return fileNameParts[0] + ".PNG";
        }

        public static string GetPreviewFileNameFromLocalUri(string previewUri)
        {
            string fileName = string.Empty;
            if (string.IsNullOrEmpty(previewUri))
            {
                return fileName;
            }

            fileName = Path.GetFileName(previewUri);
            // Example: "stamp_P17_M42.PNG" splits into ["stamp", "P17", "M42.PNG"] and returns
            // "P17_M42.PNG", keeping the extension from the last part. Names with fewer than three
            // parts are returned whole.
            var fileNameParts = fileName.Split('_');
            if (fileNameParts.Length < 3)
            {
                return fileName;
            }

            var patientId = fileNameParts[1];
            var mediaId = fileNameParts[2];

            return patientId + "_" + mediaId;
        }

        private static string GetUniqueFilename(string imageUri)
        {
            var segments = imageUri.Split('/', '?');
            var patientId = segments[8];
            var mediaId = segments[10];
            var datestring = DateTime.Now.ToString("yyyyMMddHHmmssFFF");
            var extension = "PNG";
            var fileName = datestring + "_" + patientId + "_" + mediaId + "." + extension;

            return Path.Combine(_tempFolder, fileName);
        }
        
        private static void CheckValidTempFolder()
        {
            if (string.IsNullOrEmpty(_tempFolder))
            {
                _tempFolder = Path.Combine(Path.GetTempPath(), "SidexisLink");
            }

            if (!Directory.Exists(_tempFolder))
            {
                Directory.CreateDirectory(_tempFolder);
            }
        }
    }
}
