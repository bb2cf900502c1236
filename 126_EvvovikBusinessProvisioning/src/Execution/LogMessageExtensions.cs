/*
 * Turns the provisioning enum values and the two small config objects that hold them into short
 * log fragments of the form Name='Value'. Each overload builds its text the same way: a label,
 * then the enum's declared name from Enum.GetName in single quotes. Overloads for the composite
 * types join two such pairs with ", ". The methods hold no state and only read their argument.
 */
using Evvovik.Business.Provisioning.Contracts;
using Evvovik.Business.Provisioning.Engines;
using Evvovik.Business.Provisioning.Models;
using System;
using System.Linq;
using System.Text;

namespace Evvovik.Business.Provisioning.Execution
{
    /// <summary>
    /// Defines extensions for generation of logging messages.
    /// </summary>
    public static class LogMessageExtensions
    {
        #region public methods

        /// <summary>
        /// Produces "PackageInstallConfig='&lt;package&gt;', InstallationType='&lt;type&gt;'"; the
        /// first label names the config, while the value in it is the InstallationPackage member.
        /// </summary>
        public static string ToLogMessageInternal(this PackageInstallConfig packageInstallConfig)
        {
            // Enum.GetName returns null for a value with no declared member, and
            // StringBuilder.Append(null) adds nothing, so an undefined value logs as empty quotes,
            // e.g. InstallationType=''.
            var msgBuilder = new StringBuilder()
                .Append("PackageInstallConfig='").Append(Enum.GetName(typeof(InstallationPackage), packageInstallConfig.InstallationPackage)).Append("', ")
                .Append("InstallationType='").Append(Enum.GetName(typeof(InstallationType), packageInstallConfig.InstallationType)).Append("'");

            return msgBuilder.ToString();
        }

        /// <summary>
        /// The ProvisioningOperation label carries the ProvisioningType name. The Model prefix is
        /// spelled out because Evvovik.Business.Provisioning.Model is not imported in this file.
        /// </summary>
        public static string ToLogMessageInternal(this ProvisioningOperation operation)
        {
            var msgBuilder = new StringBuilder()
                .Append("ProvisioningOperation='").Append(Enum.GetName(typeof(ProvisioningType), operation.ProvisioningType)).Append("', ")
                .Append("ProvisioningMode='").Append(Enum.GetName(typeof(Model.ProvisioningMode), operation.ProvisioningMode)).Append("'");

            return msgBuilder.ToString();
        }

        /// <summary>
        /// The single-enum overloads below each yield one pair, such as "InstallationPackage='X'",
        /// with the label matching the enum type.
        /// </summary>
        public static string ToLogMessageInternal(this InstallationPackage installationPackage)
        {
            var msgBuilder = new StringBuilder()
                .Append("InstallationPackage='").Append(Enum.GetName(typeof(InstallationPackage), installationPackage)).Append("'");

            return msgBuilder.ToString();
        }

        public static string ToLogMessageInternal(this ProvisioningType provisioningType)
        {
            var msgBuilder = new StringBuilder()
                .Append("ProvisioningType='").Append(Enum.GetName(typeof(ProvisioningType), provisioningType)).Append("'");

            return msgBuilder.ToString();
        }

        public static string ToLogMessageInternal(this InstallationType installationType)
        {
            var msgBuilder = new StringBuilder()
                .Append("InstallationType='").Append(Enum.GetName(typeof(InstallationType), installationType)).Append("'");

            return msgBuilder.ToString();
        }

        #endregion
    }
}
