namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Writes the deployment share's UNC path into the registry value (a key path below
    /// HKEY_LOCAL_MACHINE).
    /// </summary>
    public class WriteDeploymentShareRegistryValueRequest
    {
        public WriteDeploymentShareRegistryValueRequest(string deploymentShareRegistryValue, string deploymentShare)
        {
            DeploymentShareRegistryValue = deploymentShareRegistryValue;
            DeploymentShare = deploymentShare;
        }

        public string DeploymentShareRegistryValue { get; }

        public string DeploymentShare { get; }
    }
}
