/*
 * Lists the URL reservations to delete for the secured app services step. It has the same
 * IUrlReservation shape as RecreateServerUrlReservationsCommand, so only the description resource
 * tells the two apart.
 */
using VelnoLin.Business.Provisioning.Contracts;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;
using System.Collections.Generic;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepDeleteSecuredAppServicesUrlReservationDescription))]
    public class DeleteServerUrlReservationCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IUrlReservation
    {
        public IList<UrlReservationInfo> UrlReservationInfos { get; set; }
    }
}
