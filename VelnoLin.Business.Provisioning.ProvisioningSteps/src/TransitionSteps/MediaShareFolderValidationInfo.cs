namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    /// <summary>
    /// The folder rules a media share validation applies: folders the public share must not hold
    /// (security relevant data) and folders an existing secure share must hold.
    /// </summary>
    public class MediaShareFolderValidationInfo
    {
        public MediaShareFolderValidationInfo(string[] publicShareFolderBlackList, string[] secureShareMandatoryFolderList)
        {
            PublicShareFolderBlackList = publicShareFolderBlackList ?? new string[0];
            SecureShareMandatoryFolderList = secureShareMandatoryFolderList ?? new string[0];
        }

        public string[] PublicShareFolderBlackList { get; }

        public string[] SecureShareMandatoryFolderList { get; }
    }
}
