using Evvovik.Business.Provisioning.Model;

namespace Evvovik.Business.Provisioning.Execution
{
    /// <summary>
    /// Represents values that are helpful in deciding steps for ServerProvisioning.
    /// </summary>
    public class ServerProvisioningJobStepPrototypeContext
    {
        /// <summary>
        /// Gets the provisioning mode.
        /// </summary>
        public ProvisioningMode ProvisioningMode { get; set; }

        /// <summary>
        /// Determines whether installation of demo data is requested.
        /// </summary>
        public bool ImportDemoDataRequested { get; set; }

        /// <summary>
        /// Determines whether the SQL Server instance is located on the local host.
        /// </summary>
        public bool IsSqlServerInstanceOnLocalHost { get; set; }
    }
}
