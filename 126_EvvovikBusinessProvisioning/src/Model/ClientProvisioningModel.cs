using System;
using VelnoLin.Business.Provisioning.Model;

namespace Evvovik.Business.Provisioning.Model
{
    using MediaShare = VelnoLin.Business.Provisioning.Model.MediaShare;

    /// <summary>
    /// Mutable setup data for a client workstation. Nothing is validated, and unset references stay
    /// null.
    /// </summary>
    public class ClientProvisioningModel
    {
        public ClientProvisioningModel()
        {
        }

        public ClientProvisioningModel(string installLocation)
            : this()
        {
            InstallLocation = installLocation;
        }

        public int AppServiceUriSslPort { get; set; }


        public Guid ClientJobId { get; set; }


        public string DataServicesRootUrl { get; set; }


        public int HighSecuredAppServicesPort { get; set; }


        public string InstallLocation { get; set; }


        public Version CurrentS4Version => new Version(VersionDescriptor.Version);

        public string LegacyDatabaseName { get; set; }
        public string NetBiosHostName { get; set; }


        public ProvisioningMode ProvisioningMode { get; set; }


        public MediaShare PublicMediaShare { get; set; }

        /// <summary>
        /// Throws when PublicMediaShare is unset. SecureMediaShareFastPath behaves the same way
        /// with SecureMediaShare.
        /// </summary>
        public string PublicMediaShareFastPath => PublicMediaShare.FastPath;


        public string RabbitMqServerName { get; set; }


        public int RabbitMqServicePort { get; set; }


        public int SecuredDataServicesPort { get; set; }


        public MediaShare SecureMediaShare { get; set; }

        public string SecureMediaShareFastPath => SecureMediaShare.FastPath;


        public string ServiceUriHostName { get; set; }


        public int ServiceUriPort { get; set; }


        public int ServiceUriSslPort { get; set; }


        /// <summary>
        ///     Gets/Sets the <see cref="string" /> instance representing the name and port of the sql server in a format e.g. "localhost,1433".
        /// </summary>


        public string SqlServer { get; set; }


        /// <summary>
        ///     Gets/Sets the <see cref="string" /> instance representing the name of the sql server in a format e.g. "sql01".
        /// </summary>


        public string SqlServerInstanceFullName { get; set; }


        /// <summary>
        ///     Gets/Sets the <see cref="string" /> instance representing the name or IP address of the sql server instance e.g. "sql01 or "192.168.0.1".
        /// </summary>


        public string SqlServerInstanceName { get; set; }


        /// <summary>
        ///     Gets/Sets the <see cref="Nullable{int}" /> value representing the port of the sql instance.
        /// </summary>


        public int? SqlServerInstancePort { get; set; }


        /// <summary>
        ///     Gets/Sets the <see cref="string" /> instance representing the s4DB sql server user login.
        /// </summary>


        public string SqlServerInstanceS4DBUserLogin { get; set; }


        /// <summary>
        ///     Gets/Sets the <see cref="string" /> instance representing the s4DB sql server user password.
        /// </summary>


        public string SqlServerInstanceS4DBUserPassword { get; set; }


        public VersionDescriptor VersionDescriptor { get; set; }


        public DateTime WizardStartTimeStamp { get; set; }


        public string WrapAndGoPath { get; set; }


        public string XgInstallLocation { get; set; }

        /// <summary>
        /// Given in seconds, while GetHostSharesQuery takes milliseconds. Multiply by 1000 when
        /// passing it on, so 30 becomes 30000.
        /// </summary>
        public int ShareCheckTimeOutInSec { get; set; }
    }
}
