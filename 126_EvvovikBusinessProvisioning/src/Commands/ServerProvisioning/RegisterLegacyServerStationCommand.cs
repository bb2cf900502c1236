/*
 * Carries the data services URL, a station name and two data paths for registering a legacy server
 * station. Unlike UnregisterLegacyServerStationCommand, it implements no contract beyond ICommand.
 */
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepRegisterLegacyServerStationDescription))]
    public class RegisterLegacyServerStationCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand
    {
        public string DataServicesRootUrl { get; set; }

        public string StationName { get; set; }

        public string DataPath { get; set; }

        public string MasterDataPath { get; set; }
    }
}
