namespace VelnoLin.Business.Provisioning.Model
{
    public enum StationSpecificConfigurationDeploymentAction
    {
        Copy,
        Move,
        Delete
    }

    /// <summary>
    /// A station-specific configuration file on the media share and what populating the share does with it.
    /// </summary>
    public class StationSpecificConfigurationDeploymentDescriptor
    {
        public StationSpecificConfigurationDeploymentDescriptor(string fileName, StationSpecificConfigurationDeploymentAction action)
        {
            FileName = fileName;
            Action = action;
        }

        public string FileName { get; }

        public StationSpecificConfigurationDeploymentAction Action { get; }
    }
}
