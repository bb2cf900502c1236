/*
 * Picks the public and the secure media share for a provisioning run from one or two UNC paths.
 * The public share always comes from the first path. An explicit secure path takes precedence.
 * Without one, a share on the local host is split into a local public and secure pair, which may
 * replace the public share when it sits on a drive root. A share on another host gets a secure
 * share derived from that host's name. Queries about locality, drive root and drive letter go
 * through the injected IMediaShareInfoProvider.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Business.Provisioning.Validators;
using Evvovik.Business.Provisioning.Contracts;
using System;

namespace Evvovik.Business.Provisioning.Execution
{
    using MediaShare = VelnoLin.Business.Provisioning.Model.MediaShare;

    /// <summary>
    /// Defines the logic to detect for an <see cref="MediaShare"/> the securely <see cref="MediaShare"/> pair .
    /// </summary>
    public class MediaShareDetectionLogic
    {
        /// <summary>
        /// The only dependency; it answers every question about where a share physically lives, so
        /// the branch chosen in DetectMediaShares depends entirely on it.
        /// </summary>
        private readonly IMediaShareInfoProvider _mediaShareInfoProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaShareDetectionLogic"/> class.
        /// </summary>
        /// <param name="mediaShareInfoProvider">The media share information provider.</param>
        /// <exception cref="ArgumentNullException">The <paramref name="mediaShareInfoProvider"/> is <i>null</i>.</exception>
        public MediaShareDetectionLogic(IMediaShareInfoProvider mediaShareInfoProvider)
        {
            // The constructor rejects null right away, so later calls can use the provider without
            // a check.
            _mediaShareInfoProvider = mediaShareInfoProvider ?? throw new ArgumentNullException(nameof(mediaShareInfoProvider));
        }

        /// <summary>
        /// Detects for the given <see cref="MediaShare"/> its securely <see cref="MediaShare"/>.
        /// </summary>
        /// <remarks>
        /// The stop rule is "First valid securely media share property wins."
        /// </remarks>
        public MediaShares DetectMediaShares(string uncMediaSharePath, string uncSecureMediaSharePath)
        {
            // This share is built before any branching and stays in the result unless the local
            // drive-root case swaps it for a default one.
            var publicMediaShare = MediaShareFactory.CreatePublicMediaShareFromUnc(uncMediaSharePath);
            // A null, empty or whitespace-only secure path counts as absent, so the caller's value
            // is used only when it has visible text.
            var hasSecurePath = !string.IsNullOrWhiteSpace(uncSecureMediaSharePath);
            var result = new MediaShares
            {
                PublicMediaShare = publicMediaShare,
            };
            if (hasSecurePath)
            {
                result.SecureMediaShare = MediaShareFactory.CreateSecureMediaShareFromUnc(uncSecureMediaSharePath);
            }
            else if (_mediaShareInfoProvider.IsOnLocalHost(publicMediaShare))
            {
                // The third tuple element is a string: the drive letter when the public share was
                // on a drive root, otherwise null. It is stored unchanged in
                // PublicMediaShareWasLocatedOnRootOfDrive.
                var (localPublicMediaShare, localSecureMediaShare, publicMediaShareWasLocatedOnRootOfDrive) = ProvideLocalMediaShareSplitInfo(publicMediaShare);
                result.PublicMediaShare = localPublicMediaShare;
                result.SecureMediaShare = localSecureMediaShare;
                result.PublicMediaShareWasLocatedOnRootOfDrive = publicMediaShareWasLocatedOnRootOfDrive;
            }
            else
            {
                // For a remote public share, the secure share is derived from the host name of the
                // public UNC path alone, not from its folder.
                var hostName = publicMediaShare.UncPath.HostName;
                result.SecureMediaShare = MediaShareFactory.CreateRemoteSecureMediaShare(hostName);
            }
            return result;
        }

        private (MediaShare PublicMediaShare, MediaShare SecureMediaShare, string PublicMediaShareWasLocatedOnRootOfDrive) ProvideLocalMediaShareSplitInfo(MediaShare publicMediaShare)
        {
            // Not on a drive root: the public share is kept. A standalone local secure share is
            // tried first, and the secure share is derived from the public share only when that
            // one reports IsValid false.
            if (!_mediaShareInfoProvider.ShareIsOnDriveRoot(publicMediaShare))
            {
                var secureMediaShare = MediaShareFactory.CreateLocalSecureMediaShare();
                return secureMediaShare.IsValid
                    ? (publicMediaShare, secureMediaShare, default)
                    : (publicMediaShare, MediaShareFactory.CreateLocalSecureMediaShareFromPublicMediaShare(publicMediaShare), default);
            }

            // On a drive root: both shares are rebuilt as defaults on that drive. The drive letter
            // passes the MediaShareValidation system-root check before either default is created.
            var driveLetter = _mediaShareInfoProvider.GetDriveLetter(publicMediaShare);
            MediaShareValidation.AssertMediaShareIsNotLocatedDirectlyOnSystemRoot(driveLetter);
            return (MediaShareFactory.CreateDefaultLocalMediaShare(driveLetter),
                    MediaShareFactory.CreateDefaultLocalSecureMediaShare(driveLetter),
                    driveLetter);
        }
    }
}
