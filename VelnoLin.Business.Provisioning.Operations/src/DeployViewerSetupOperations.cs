using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Deploys the viewer setup from the media share to the local viewer folder.
    /// </summary>
    public static class DeployViewerSetupOperations
    {
        /// <summary>
        /// Deletes the obsolete files that exist, then copies the source folder (with its subfolders, including Tools)
        /// into the destination folder, overwriting older files. <paramref name="infos"/> tells what was done.
        /// </summary>
        public static void DeployViewerSetup(IDeployViewerSetup deployViewerSetup, out IList<string> infos, CancellationToken cancellationToken)
        {
            if (deployViewerSetup == null) throw new ArgumentNullException(nameof(deployViewerSetup));

            var messages = new List<string>();
            infos = messages;

            foreach (var obsoleteFile in deployViewerSetup.ObsoleteFiles ?? new List<string>())
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (!string.IsNullOrWhiteSpace(obsoleteFile) && File.Exists(obsoleteFile))
                {
                    File.Delete(obsoleteFile);
                    messages.Add($"Deleted obsolete file '{obsoleteFile}'.");
                }
            }

            if (string.IsNullOrWhiteSpace(deployViewerSetup.SourceDirectory) || !Directory.Exists(deployViewerSetup.SourceDirectory))
            {
                throw new DirectoryNotFoundException($"The viewer setup folder '{deployViewerSetup.SourceDirectory}' does not exist.");
            }

            if (string.IsNullOrWhiteSpace(deployViewerSetup.DestinationDirectory))
            {
                throw new ArgumentException("No destination folder is given.", nameof(deployViewerSetup));
            }

            var copied = CopyFolder(deployViewerSetup.SourceDirectory, deployViewerSetup.DestinationDirectory, cancellationToken);
            messages.Add($"Copied {copied} file(s) from '{deployViewerSetup.SourceDirectory}' to '{deployViewerSetup.DestinationDirectory}'.");
        }

        /// <summary>
        /// Copies the folder with its subfolders into the destination, overwriting files there; returns the number of files copied.
        /// </summary>
        internal static int CopyFolder(string source, string destination, CancellationToken cancellationToken)
        {
            Directory.CreateDirectory(destination);
            var count = 0;

            foreach (var file in Directory.GetFiles(source))
            {
                cancellationToken.ThrowIfCancellationRequested();
                File.Copy(file, Path.Combine(destination, Path.GetFileName(file)), true);
                count++;
            }

            foreach (var folder in Directory.GetDirectories(source))
            {
                count += CopyFolder(folder, Path.Combine(destination, Path.GetFileName(folder)), cancellationToken);
            }

            return count;
        }
    }
}
