/*
 * Carries the settings for adjusting the server configuration files: several ports, server names,
 * the install location, a normal and a secure media share, SQL connection strings and
 * impersonation credentials. It is a plain settable command with no validation, so the integer
 * ports default to 0 and the reference properties default to null until the caller assigns them.
 */
using System;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.Core.Credentials;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    using MediaShare = VelnoLin.Business.Provisioning.Model.MediaShare;

    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepServerConfigurationFileDescription))]
    public class AdjustServerConfigurationFilesCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IAdjustServerConfigurationFiles
    {
        public Int32 AppServiceSslPort { get; set; }

        public Version CurrentS4Version { get; set; }

        public Int32 DatabasePort { get; set; }

        public Int32 HighSecuredAppServicesPort { get; set; }

        public String InstallLocation { get; set; }

        /// <summary>
        /// MediaShare here is the alias declared above for the provisioning model type, and
        /// SecureMediaShare uses the same type.
        /// </summary>
        public MediaShare MediaShare { get; set; }

        public Int32 NonSslPort { get; set; }

        public String RabbitMqServerName { get; set; }

        public Int32 RabbitMqServicePort { get; set; }

        public Int32 SecuredDataServicesPort { get; set; }

        public MediaShare SecureMediaShare { get; set; }

        public Int32 SslPort { get; set; }

        /// <summary>
        /// Nothing here fixes whether this timestamp is local or UTC.
        /// </summary>
        public DateTime WizardStartTimeStamp { get; set; }

        public String SidexisServerName { get; set; }

        public String SqlServerName { get; set; }

        public String SqlConnectionString { get; set; }

        public String SqlAdminConnectionString { get; set; }

        public UserCredentials ImpersonationUserCredentials { get; set; }
    }
}
