/*
 * Appends lines with a timestamp and thread id to a log file named after the logger, under the
 * common application data folder. When the file grows past a size limit, it is moved to a numbered
 * archive. Info, Error and Warn add a level tag and pass the message to Log. Log holds one lock
 * while it creates the folder and file if needed, rolls the file over and appends the line. Every
 * I/O failure is swallowed, so logging never throws to its callers.
 */
namespace SidexisLink {
    #region Usings

    using System;
    using System.IO;
    using System.Linq;
    using System.Threading;

    #endregion

    public class Logger {
        private readonly string _filePathLogFile;

        private readonly string _pathToLogFolder;

        private readonly int _maxLogFileSizeInBytes;

        private readonly object _lock = new object();

        /// <summary>
        /// Only builds paths; the disk is not touched until the first write. For the name Server,
        /// the file is Server.log in that folder.
        /// </summary>
        public Logger(string loggerName, int maxLogFileSizeInBytes) {
            var pathToLogFolderToken = "ExampleVendor\\Log\\SidexisLink";
            var logfileName = loggerName + ".log";

            this._pathToLogFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                pathToLogFolderToken);
            this._filePathLogFile = Path.Combine(this._pathToLogFolder, logfileName);

            this._maxLogFileSizeInBytes = maxLogFileSizeInBytes;
        }

        public void Info(string message) {
            var logString = "[Info ] " + message;
            this.Log(logString);
        }

        public void Error(string message) {
            var logString = "[Error] " + message;
            this.Log(logString);
        }

        public void Warn(string message) {
            var logString = "[Warn ] " + message;
            this.Log(logString);
        }

        public void Debug(string message) {
        }

        private void Log(string message) {
            // One lock covers the existence check, the rollover and the append, so threads sharing
            // this instance cannot interleave a move with a write. Two Logger objects with the
            // same name share the file but not the lock.
            lock (this._lock) {
                try {
                    this.EnsureLogFileExists();

                    // Uses local time with milliseconds after a comma, followed by the managed
                    // thread id in brackets.
                    var timestamp = string.Format("{0:yyyy-MM-dd HH:mm:ss,fff} ", DateTime.Now);
                    var threadid = string.Format("[{0}] ", Thread.CurrentThread.ManagedThreadId);

                    File.AppendAllText(this._filePathLogFile, timestamp + threadid + message + Environment.NewLine);
                } catch (Exception) {
                    // ignore errors
                }
            }
        }

        /// <summary>
        /// Rollover runs before the append, so the line that triggers it lands in a fresh file. The
        /// size test is strictly greater than the limit, so a file exactly at the limit is kept.
        /// </summary>
        private void EnsureLogFileExists() {
            if (!Directory.Exists(this._pathToLogFolder)) {
                Directory.CreateDirectory(this._pathToLogFolder);
            }

            if (!File.Exists(this._filePathLogFile)) {
                this.CreateNewLogFile();
            }

            var fi = new FileInfo(this._filePathLogFile);
            if (fi.Length > this._maxLogFileSizeInBytes) {
                this.MoveLogfileToArchive();

                // throw out existing and start with new file
                if (!File.Exists(this._filePathLogFile)) {
                    // If the move failed, its error was swallowed and the old file is still here.
                    // This write then appends to it, and the rollover is tried again on the next
                    // write.
                    this.CreateNewLogFile();
                }
            }
        }

        private void CreateNewLogFile() {
            // create a new file
            // Dispose of FileStream to avoid sharing error
            using (File.Create(this._filePathLogFile)) {
            }
        }

        /// <summary>
        /// Renames the live file to its base name plus the next free number, based on the highest
        /// numbered archive already in the folder.
        /// </summary>
        private void MoveLogfileToArchive() {
            try {
                var filename = Path.GetFileNameWithoutExtension(this._filePathLogFile);
                var archiveExpression = filename + "*.log";

                // The pattern also matches the live file itself, whose empty suffix passes the
                // all-digits test. The live file is therefore one of the matches whenever it
                // exists.
                var archives = Directory.GetFiles(this._pathToLogFolder, archiveExpression)
                    .Where(a => Path.GetFileNameWithoutExtension(a).Substring(filename.Length).All(c => c >= '0' && c <= '9'))
                    .ToArray();

                string archiveName;
                // One match means only the live file is there, so numbering starts at 1:
                // Server.log becomes Server1.log.
                if (archives.Length == 1) {
                    archiveName = filename + "1.log";
                } else {
                    // All candidates share the folder and the prefix, so sorting by path length
                    // and then by name puts the largest number last. Server9.log sorts before
                    // Server10.log because it is shorter, and Server.log sorts first.
                    var maxArchive = Path.GetFileNameWithoutExtension(archives.OrderBy(a => a.Length).ThenBy(a => a, StringComparer.OrdinalIgnoreCase).Last());

                    if (maxArchive != null && filename != null) {
                        // Only numeric suffixes are kept above; any failure leaves the file
                        // in place.
                        var nextNumber = Convert.ToInt32(maxArchive.Substring(filename.Length)) + 1;
                        archiveName = string.Format("{0}{1}.log", filename, nextNumber);
                    } else {
                        archiveName = string.Empty;
                    }
                }

                File.Move(this._filePathLogFile, Path.Combine(this._pathToLogFolder, archiveName));
            } catch (Exception) {
                // ignore errors
            }
        }
    }
}
