/*
 * Holds one file open for the life of the object so derived classes can read or write it without
 * sharing. The constructor checks its arguments, creates the file if needed and gives the Everyone
 * group write access to a new file, then asks the derived class to open it, retrying on failure.
 * AppendByteArray and derived-class methods share the opened stream until Dispose closes it.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;

namespace Evvovik.Sidexis.SlidaCore.FileHandling
{
    /// <summary>
    /// Base abstract class handling basic functionality for opening and exclusive locking of a file.
    /// </summary>
    public abstract class BinaryFileHandler : IDisposable
    {
        protected readonly string fullFileName;
        protected readonly Encoding encoding;
        protected readonly FileStream fileStream;

        /// <summary>
        /// Tries to open slida file exclusively
        /// </summary>
        protected abstract FileStream OpenFileExclusive();

        protected BinaryFileHandler(string fullFileNameName, Encoding encoding, int maxOpenTries)
        {
            if (encoding == null) throw new ArgumentNullException(nameof(encoding));
            if (string.IsNullOrWhiteSpace(fullFileNameName)) throw new ArgumentNullException(nameof(fullFileNameName));

            // Must be set before OpenFileExclusive runs below, because that override is called
            // from this constructor, before the derived constructor body, and reads fullFileName.
            fullFileName = fullFileNameName;
            this.encoding = encoding;

            CreateEmptyFileIfMissing();

            fileStream = TryOpenFileExclusive(maxOpenTries);
        }

        private void CreateEmptyFileIfMissing()
        {
            if (File.Exists(fullFileName))
                return;

            using (var fileStream = File.Create(fullFileName))
            {
            }

            // Rights are added only when the file is created here; an existing file keeps its
            // access rules.
            AddWriteRightsToEveryone();
        }

        /// <summary>
        /// Appends a given byte[] to the opened file and flushes it.
        /// </summary>
        public void AppendByteArray(byte[] content)
        {
            using (var binaryWriter = new BinaryWriter(fileStream, encoding, true))
            {
                binaryWriter.Write(content);
                binaryWriter.Flush();
                binaryWriter.Close();
            }

            fileStream.Flush();
        }

        /// <summary>
        /// Tries to open slida file exclusively and if that does not work re-tries the given amount of times.
        /// </summary>
        private FileStream TryOpenFileExclusive(int timesToTry)
        {
            var nrOfTimes = 0;

            // With timesToTry 3, up to three opens are tried with a one-second pause after each
            // failure, so about three seconds pass before the exception; zero or less throws
            // without trying.
            while (nrOfTimes < timesToTry)
            {
                try
                {
                    return OpenFileExclusive();
                }
                catch (Exception)
                {
                    // Any exception counts as a failed attempt, not just a lock held by another
                    // process.
                    Thread.Sleep(1000);
                }

                nrOfTimes = nrOfTimes + 1;
            }

            throw new Exception($"Error opening slida file. '{timesToTry}' tries exceeded.");
        }

        private void AddWriteRightsToEveryone()
        {
            FileSystemAccessRule fileSystemAccessRule = new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.Write, System.Security.AccessControl.AccessControlType.Allow);
            FileSecurity fileSecurity = File.GetAccessControl(fullFileName);
            fileSecurity.AddAccessRule(fileSystemAccessRule);
            File.SetAccessControl(fullFileName, fileSecurity);
        }

        public void Dispose()
        {
            fileStream.Dispose();
        }
    }
}
