using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Creates and checks the shares of the media (the machine's share management).
    /// </summary>
    public interface IMediaShareSetupService
    {
        /// <summary>Creates the share's folder on this machine, gives the accounts their folder rights and shares it.</summary>
        void CreateLocalShare(SetupMediaShareItem item, int timeoutInMs, CancellationToken cancellationToken);

        /// <summary>Whether the share can be reached within the time.</summary>
        bool ShareExists(MediaShare mediaShare, int timeoutInMs, CancellationToken cancellationToken);
    }

    /// <summary>
    /// Shares of this machine through the share handler; a share counts as existing when its folder can be reached.
    /// </summary>
    public class MediaShareSetupService : IMediaShareSetupService
    {
        public void CreateLocalShare(SetupMediaShareItem item, int timeoutInMs, CancellationToken cancellationToken)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            var share = item.MediaShare;
            if (!share.LocalPath.IsValid) throw new InvalidOperationException($"The media share '{share.UncPath}' has no local folder to share.");

            var folder = share.LocalPath.FolderFullPath;
            // Does nothing for a folder that already exists, so running it again is harmless.
            Directory.CreateDirectory(folder);
            cancellationToken.ThrowIfCancellationRequested();

            // With no descriptors, the folder's rights are not touched at all.
            if (item.NtfsCredentialDescriptors.Count > 0)
            {
                FileAndFolderPermissionOperations.AddInheritedFolderRights(folder, item.NtfsCredentialDescriptors);
            }

            ShareHandler.CreateOrReplaceShare(share.UncPath.ShareName, folder);
        }

        public bool ShareExists(MediaShare mediaShare, int timeoutInMs, CancellationToken cancellationToken)
        {
            // A null share or an invalid UNC path gives false without asking the share handler.
            return mediaShare != null && mediaShare.UncPath.IsValid && ShareHandler.Exists(mediaShare.UncPath.ToString(), timeoutInMs, cancellationToken);
        }
    }

    /// <summary>
    /// Sets up the public and the secure media share: a share of this machine is created (with its folder rights), a
    /// share of another host must exist; the secure share gets its mandatory folders. What could not be done is
    /// returned as hints.
    /// </summary>
    public class SetupMediaShareOperations
    {
        private readonly IMediaShareSetupService _setupService;

        public SetupMediaShareOperations(IMediaShareSetupService setupService)
        {
            _setupService = setupService ?? throw new ArgumentNullException(nameof(setupService));
        }

        public Task<ICollection<Hint>> SetupMediaShareAsync(ISetupMediaShareCommand command, CancellationToken cancellationToken)
        {
            if (command == null) throw new ArgumentNullException(nameof(command));
            // The cancellation token only keeps the task from starting. Exceptions from creating a
            // local share fault the task; they are not turned into hints.
            return Task.Run(() =>
            {
                ICollection<Hint> hints = new List<Hint>();
                // The public share's result only adds hints; the secure share is set up whether or
                // not it succeeded.
                Setup(command.SetupMediaShareInfo, command, hints, cancellationToken);
                // Mandatory folders are created only when the secure share was set up or found.
                // Existing folders are left as they are.
                if (Setup(command.SetupSecureMediaShareInfo, command, hints, cancellationToken))
                {
                    var root = command.SetupSecureMediaShareInfo.MediaShare.FastPath;
                    foreach (var folder in command.SecureShareMandatoryFolderList ?? new string[0])
                    {
                        Directory.CreateDirectory(Path.Combine(root, folder));
                    }
                }

                return hints;
            }, cancellationToken);
        }

        /// <summary>
        /// Returns true when the share was created locally or another host's share can be reached.
        /// It returns false for a null item (without a hint), an invalid share or an unreachable
        /// one.
        /// </summary>
        private bool Setup(SetupMediaShareItem item, ISetupMediaShareCommand command, ICollection<Hint> hints, CancellationToken cancellationToken)
        {
            if (item == null)
            {
                return false;
            }

            var share = item.MediaShare;
            if (!share.IsValid)
            {
                hints.Add(new Hint(HintCategory.Error, $"The media share '{share.UncPath}' is not valid: {share.ErrorMessage}"));
                return false;
            }

            // A share whose UNC path is invalid is treated as local. CreateLocalShare then needs a
            // valid local path or it throws.
            if (!share.UncPath.IsValid || share.UncPath.IsOnLocalHost)
            {
                _setupService.CreateLocalShare(item, command.ShareCreateTimeOutInMs, cancellationToken);
                return true;
            }

            if (!_setupService.ShareExists(share, command.ShareCheckTimeOutInMs, cancellationToken))
            {
                hints.Add(new Hint(HintCategory.Error, $"The media share '{share.UncPath}' on another host cannot be reached."));
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Fills the media shares: the server's setup sources are copied into the public share's Setup folder, the
    /// station-specific configuration files are copied or moved from the public into the secure share (or deleted),
    /// except the folders the move blacklist names.
    /// </summary>
    public class PopulateMediaShareOperations
    {
        private readonly ILogger _logger;

        public PopulateMediaShareOperations(ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public void PopulateMediaShare(IPopulateMediaShare populate, CancellationToken cancellationToken)
        {
            if (populate == null) throw new ArgumentNullException(nameof(populate));
            var publicRoot = populate.PublicMediaShare.FastPath;

            // With no source given, the copy is skipped. A source that is given but missing stops
            // the whole run before any station file is handled.
            if (!string.IsNullOrEmpty(populate.ServerSetupSourceDirectory))
            {
                if (!Directory.Exists(populate.ServerSetupSourceDirectory))
                {
                    throw new DirectoryNotFoundException($"The setup source '{populate.ServerSetupSourceDirectory}' does not exist.");
                }

                var copied = DeployViewerSetupOperations.CopyFolder(populate.ServerSetupSourceDirectory, Path.Combine(publicRoot, "Setup"), cancellationToken);
                _logger.Info($"{copied} setup file(s) copied from '{populate.ServerSetupSourceDirectory}' into '{publicRoot}'.");
            }

            // Without a valid secure share, station-specific files are left in the public share
            // untouched.
            if (populate.SecureMediaShare == null || !populate.SecureMediaShare.IsValid)
            {
                return;
            }

            var secureRoot = populate.SecureMediaShare.FastPath;
            // Patterns are case-insensitive and must match the whole name. For example, "Cache*"
            // matches "cache01" but not "MyCache".
            var blackList = (populate.SecureMediaShareMoveBlackList ?? new string[0]).Select(WildcardToRegex).ToList();
            foreach (var descriptor in populate.StationSpecificConfigFileDeploymentDescriptors ?? new StationSpecificConfigurationDeploymentDescriptor[0])
            {
                // The search runs again for each descriptor, so a file already moved or deleted by
                // an earlier descriptor is not seen by a later one. FileName may hold wildcards.
                foreach (var file in Directory.Exists(publicRoot) ? Directory.GetFiles(publicRoot, descriptor.FileName, SearchOption.AllDirectories) : new string[0])
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // The separator is trimmed whether or not publicRoot ends with one. For
                    // example, root "D:\\Pub" and file "D:\\Pub\\St1\\a.ini" give "St1\\a.ini".
                    var relative = file.Substring(publicRoot.Length).TrimStart('\\', '/');
                    // For a file directly in the root, this is the file name itself, so the black
                    // list is matched against it.
                    var topFolder = relative.Split('\\', '/').First();
                    if (blackList.Any(pattern => pattern.IsMatch(topFolder)))
                    {
                        continue;
                    }

                    // The file keeps its relative path under the secure root.
                    var target = Path.Combine(secureRoot, relative);
                    switch (descriptor.Action)
                    {
                        case StationSpecificConfigurationDeploymentAction.Copy:
                            Directory.CreateDirectory(Path.GetDirectoryName(target));
                            File.Copy(file, target, true);
                            break;
                        // Copy with overwrite, then delete: an existing target is replaced, and
                        // the source is removed only after the copy succeeded.
                        case StationSpecificConfigurationDeploymentAction.Move:
                            Directory.CreateDirectory(Path.GetDirectoryName(target));
                            File.Copy(file, target, true);
                            File.Delete(file);
                            break;
                        // Any other action deletes the file from the public share without a copy.
                        default:
                            File.Delete(file);
                            break;
                    }

                    _logger.Info($"{descriptor.Action} of station configuration '{file}' done.");
                }
            }
        }

        private static Regex WildcardToRegex(string pattern) =>
            new Regex("^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
    }
}
