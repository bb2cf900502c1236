using VelnoLin.Business.Provisioning.Model;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Fills the public and the secure media share from the server setup source and deploys the
    /// station specific configuration files; folders on the black list are not moved to the
    /// secure share.
    /// </summary>
    public class PopulateMediaShareRequest
    {
        public PopulateMediaShareRequest(
            string serverSetupSourceDirectory,
            MediaShare publicMediaShare,
            MediaShare secureMediaShare,
            string[] secureMediaShareMoveBlackList,
            StationSpecificConfigurationDeploymentDescriptor[] stationSpecificConfigFileDeploymentDescriptors)
        {
            ServerSetupSourceDirectory = serverSetupSourceDirectory;
            PublicMediaShare = publicMediaShare;
            SecureMediaShare = secureMediaShare;
            SecureMediaShareMoveBlackList = secureMediaShareMoveBlackList ?? new string[0];
            StationSpecificConfigFileDeploymentDescriptors = stationSpecificConfigFileDeploymentDescriptors ?? new StationSpecificConfigurationDeploymentDescriptor[0];
        }

        public string ServerSetupSourceDirectory { get; }

        public MediaShare PublicMediaShare { get; }

        public MediaShare SecureMediaShare { get; }

        public string[] SecureMediaShareMoveBlackList { get; }

        public StationSpecificConfigurationDeploymentDescriptor[] StationSpecificConfigFileDeploymentDescriptors { get; }
    }
}
