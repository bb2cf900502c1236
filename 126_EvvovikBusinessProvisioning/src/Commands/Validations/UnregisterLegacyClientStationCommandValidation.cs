/*
 * Asserts an unregister command. The command and its root URL must be non-null, but only the
 * station name must also be non-blank, so an empty URL passes.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using Evvovik.Business.Provisioning.Commands.ClientProvisioning;

namespace Evvovik.Business.Provisioning.Commands.Validations
{
    public static class UnregisterLegacyClientStationCommandValidation
    {
        public static void Assert(this UnregisterLegacyClientStationCommand request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNull(request.DataServicesRootUrl, () => request.DataServicesRootUrl);
            Assertion.NotNullOrWhiteSpace(request.StationName, () => request.StationName);
        }
    }
}
