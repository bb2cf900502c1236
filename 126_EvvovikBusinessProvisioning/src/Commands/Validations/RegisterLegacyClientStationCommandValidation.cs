/*
 * Extension that asserts a client registration command is usable. The command must be non-null,
 * checked first so the property reads cannot fault, and its root URL, station name and data path
 * must be non-blank.
 */
using Evvovik.Business.Provisioning.Commands.ClientProvisioning;
using VelnoLin.Infrastructure.Core.Assertions;

namespace Evvovik.Business.Provisioning.Commands.Validations
{
    public static class RegisterLegacyClientStationCommandValidation
    {
        public static void Assert(this RegisterLegacyClientStationCommand command)
        {
            Assertion.NotNull(command, () => command);
            Assertion.NotNullOrWhiteSpace(command.DataServicesRootUrl, () => command.DataServicesRootUrl);
            Assertion.NotNullOrWhiteSpace(command.StationName, () => command.StationName);
            Assertion.NotNullOrWhiteSpace(command.DataPath, () => command.DataPath);
        }
    }
}
