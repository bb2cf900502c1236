/*
 * Lists the URL reservations to recreate for the application services step. Its data shape matches
 * DeleteServerUrlReservationCommand, since both implement IUrlReservation with a single list.
 */
using VelnoLin.Business.Provisioning.Contracts;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;
using System.Collections.Generic;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepApplicationServicesUrlReservationDescription))]
    public class RecreateServerUrlReservationsCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IUrlReservation
    {
        public IList<UrlReservationInfo> UrlReservationInfos { get; set; }
    }
}
