using System;
using System.IO;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Deploys the proxy program of the earlier product into its install folders.
    /// </summary>
    public static class XgVirtualizationOperations
    {
        /// <summary>
        /// Copies the proxy executable and its ini file into every destination folder, replacing older copies.
        /// Throws <see cref="FileNotFoundException"/> when a source file is missing and
        /// <see cref="DirectoryNotFoundException"/> when a destination folder does not exist.
        /// </summary>
        public static void Execute(IXgVirtualization virtualization, CancellationToken cancellationToken)
        {
            if (virtualization == null) throw new ArgumentNullException(nameof(virtualization));

            var sources = new[] { virtualization.SidexisProxyExeSource, virtualization.SidexisProxyIniSource };
            foreach (var source in sources)
            {
                if (string.IsNullOrWhiteSpace(source) || !File.Exists(source))
                {
                    throw new FileNotFoundException($"The proxy file '{source}' does not exist.", source);
                }
            }

            foreach (var destinationFolder in virtualization.DestinationFolders ?? new string[0])
            {
                cancellationToken.ThrowIfCancellationRequested();

                if (string.IsNullOrWhiteSpace(destinationFolder) || !Directory.Exists(destinationFolder))
                {
                    throw new DirectoryNotFoundException($"The destination folder '{destinationFolder}' does not exist.");
                }

                foreach (var source in sources)
                {
                    File.Copy(source, Path.Combine(destinationFolder, Path.GetFileName(source)), true);
                }
            }
        }
    }
}
