/*
 * Defines CommonProvisioningModel: account credentials with a password-expiry flag, plus two
 * detection flags read by the client and server chain factory contexts.
 */
using Evvovik.Business.Provisioning.Model;
using System.Security.Cryptography.X509Certificates;

namespace Evvovik.Business.Provisioning.Models
{
    class SqlServerUserRoleMembership
    {
        public SqlServerUserRoleMembership()
        {
        }
    }

    public class CommonProvisioningModel
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public bool PasswordNeverExpires { get; set; }

        public bool SidexisXgInstallationWasFound { get; set; }

        public bool IsSidexisServerInstallationInvolved { get; set; }
    }
}
