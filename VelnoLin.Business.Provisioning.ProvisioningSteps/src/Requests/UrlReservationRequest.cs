using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// The HTTP URL reservations to create (or, for uninstalling, delete).
    /// </summary>
    public class UrlReservationRequest : IUrlReservation
    {
        public UrlReservationRequest(params UrlReservationInfo[] urlReservationInfos)
        {
            UrlReservationInfos = new List<UrlReservationInfo>(urlReservationInfos ?? new UrlReservationInfo[0]);
        }

        public IList<UrlReservationInfo> UrlReservationInfos { get; }
    }
}
