/*
 * Identifies a legacy station to unregister through IUnregisterLegacyStation, giving a database
 * descriptor, the station name and whether it is the master station. IsMasterStation is false
 * unless it is set.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepUnregisterLegacyServerStationDescription))]
    public class UnregisterLegacyServerStationCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IUnregisterLegacyStation
    {
        public DatabaseDescriptor DatabaseDescriptor { get; set; }

        public bool IsMasterStation { get; set; }

        public string StationName { get; set; }
    }
}
