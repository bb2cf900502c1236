using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Credentials;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Creates the public and the secure media share with their NTFS and share rights, working as
    /// the impersonated user; the timeouts are in milliseconds.
    /// </summary>
    public class MediaShareRequest : ISetupMediaShareCommand
    {
        public MediaShareRequest(
            UserCredentials impersonationUserCredentials,
            SetupMediaShareItem setupMediaShareInfo,
            SetupMediaShareItem setupSecureMediaShareInfo,
            IEnumerable<string> secureShareMandatoryFolderList,
            int shareCheckTimeOutInMs,
            int shareCreateTimeOutInMs,
            int shareDeleteTimeOutInMs)
        {
            ImpersonationUserCredentials = impersonationUserCredentials;
            SetupMediaShareInfo = setupMediaShareInfo;
            SetupSecureMediaShareInfo = setupSecureMediaShareInfo;
            SecureShareMandatoryFolderList = secureShareMandatoryFolderList?.ToList() ?? new List<string>();
            ShareCheckTimeOutInMs = shareCheckTimeOutInMs;
            ShareCreateTimeOutInMs = shareCreateTimeOutInMs;
            ShareDeleteTimeOutInMs = shareDeleteTimeOutInMs;
        }

        public UserCredentials ImpersonationUserCredentials { get; }

        public SetupMediaShareItem SetupMediaShareInfo { get; }

        public SetupMediaShareItem SetupSecureMediaShareInfo { get; }

        public int ShareCheckTimeOutInMs { get; }

        public int ShareCreateTimeOutInMs { get; }

        public int ShareDeleteTimeOutInMs { get; }

        public ICollection<string> SecureShareMandatoryFolderList { get; }

        /// <summary>
        /// The legacy wizard does not move a public share from a drive root.
        /// </summary>
        public string PublicMediaShareWasLocatedOnRootOfDrive => null;
    }
}
