/*
 * Extension that checks a persist-intermediate-job command before use. The command itself must be
 * non-null, checked first so the property reads are safe, and then the host name, user name and
 * password must be non-blank.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Business.Provisioning.Validators;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;

namespace Evvovik.Business.Provisioning.Commands.Validations
{
    public static class PersistIntermediateServerJobDataCommandValidation
    {
        public static void Validate(this PersistIntermediateServerJobDataCommand command)
        {
            Assertion.NotNull(command, nameof(command));
            Assertion.NotNullOrWhiteSpace(command.SqlServerHostName, nameof(command.SqlServerHostName));
            Assertion.NotNullOrWhiteSpace(command.SqlServerUserName, nameof(command.SqlServerUserName));
            Assertion.NotNullOrWhiteSpace(command.SqlServerUserPassword, nameof(command.SqlServerUserPassword));
            
            // TcpPortValidation supplies both the verdict and the message, so a bad port is
            // reported with the validator's own text.
            Assertion.IsTrue(TcpPortValidation.ValidateTcpPort(command.SqlServerPort, out var messageText), messageText);
        }
    }
}
