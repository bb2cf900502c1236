namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Writes the legacy (XG) configuration files of the install location for the media (PDATA)
    /// folder; an update keeps values of the existing files.
    /// </summary>
    public class LegacyConfigurationFileRequest
    {
        public LegacyConfigurationFileRequest(string pdataPath, string installLocation, bool isProvisioningModeUpdate)
        {
            PdataPath = pdataPath;
            InstallLocation = installLocation;
            IsProvisioningModeUpdate = isProvisioningModeUpdate;
        }

        public string PdataPath { get; }

        public string InstallLocation { get; }

        public bool IsProvisioningModeUpdate { get; }
    }
}
