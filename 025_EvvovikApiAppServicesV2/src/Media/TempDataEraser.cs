/*
 * Cleans the acquisition temp directory on a background thread that starts in the constructor and
 * polls every 500 ms. A sweep runs when more than 10 minutes have passed since the last one. It
 * deletes files older than one hour directly inside each first-level subdirectory, then removes
 * first-level subdirectories created over an hour ago that hold no subdirectories. Failures are
 * logged and skipped. BeginStopNotificationAndEvents ends the loop within about one poll.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace Evvovik.Api.AppServices.V2.Media
{
    internal class TempDataEraser : ISupportShutdown
    {
        private readonly TimeSpan _fileExpirationTime = TimeSpan.FromHours(1);
        private readonly DirectoryInfo _tmpDirectory;
        private readonly ILogger _logger;

        /// <summary>
        /// Cleared by BeginStopNotificationAndEvents. The thread checks it once per 500 ms pass.
        /// </summary>
        private bool _isRunning = true;

        public TempDataEraser(IMediaShare mediaShare, ILoggerService loggerService)
        {
            _tmpDirectory = new DirectoryInfo(mediaShare.GetAcquisitionTempDirectory());

            _logger = loggerService.GetLogger(GetType());

            // A background thread does not keep the process alive if stopping is never requested.
            var thread = new Thread(EraseThreadProc)
            {
                IsBackground = true,
                Name = "MediaServiceTempDataEraser",
            };

            thread.Start();
        }

        private void EraseThreadProc()
        {
            // MinValue makes the first sweep run on the first pass.
            var lastAction = DateTime.MinValue;
            while (_isRunning)
            {
                var now = DateTime.Now;

                // If the directory is missing, lastAction stays unchanged, so a sweep runs as soon
                // as it appears.
                if (_tmpDirectory.Exists)
                {
                    if ((now - lastAction).TotalMinutes > 10)
                    {
                        // delete old files

                        foreach (var fileInfo in _tmpDirectory
                            .EnumerateDirectories()
                            .SelectMany(directoryInfo => directoryInfo.EnumerateFiles("*.*"))
                            .Where(fileInfo => (now - fileInfo.LastWriteTime) > _fileExpirationTime))
                        {
                            TryAndSwallow(fileInfo.Delete, "Could not delete file: " + fileInfo.FullName);
                        }

                        // delete empty directories

                        foreach (var directoryInfo in _tmpDirectory
                            .EnumerateDirectories()
                            .Where(directoryInfo => (now - directoryInfo.CreationTime) > _fileExpirationTime)
                            .Where(directoryInfo => !directoryInfo.GetDirectories().Any()))
                        {
                            // DirectoryInfo.Delete() without the recursive flag throws on a
                            // non-empty directory, so folders still holding fresh files are only
                            // logged and kept.
                            TryAndSwallow(directoryInfo.Delete, "Could not delete directory: " + directoryInfo.FullName);
                        }

                        lastAction = now;
                    }
                }

                Thread.Sleep(500);
            }
        }

        public void BeginStopNotificationAndEvents()
        {
            _isRunning = false;
        }

        /// <summary>
        /// Nothing to wait for here, since the thread exits on its own after the flag is cleared.
        /// </summary>
        public void EndStopNotificationAndEvents()
        {
        }

        /// <summary>
        /// A single failed delete is logged and does not end the loop.
        /// </summary>
        private void TryAndSwallow(Action action, string failMessage)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                _logger.Warn(failMessage, ex);
            }
        }
    }
}
