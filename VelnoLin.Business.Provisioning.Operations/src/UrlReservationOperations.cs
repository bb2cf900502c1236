using System;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Creates and deletes HTTP URL reservations (http.sys URL ACLs) with netsh.
    /// </summary>
    public static class UrlReservationOperations
    {
        /// <summary>
        /// Deletes each reservation that exists and creates it again, granting the reservation's
        /// account the right to listen on the URL. Throws when a reservation cannot be created.
        /// </summary>
        public static void RecreateUrlReservations(IUrlReservation reservation, CancellationToken cancellationToken)
        {
            if (reservation == null) throw new ArgumentNullException(nameof(reservation));

            foreach (var info in reservation.UrlReservationInfos)
            {
                cancellationToken.ThrowIfCancellationRequested();
                SystemTool.Run("netsh.exe", $"http delete urlacl url={info.Url}", "delete a URL reservation", false);

                var code = SystemTool.Run("netsh.exe", $"http add urlacl url={info.Url} sddl=D:(A;;GX;;;{info.SecurityIdentifier.Value})", "add a URL reservation", false);
                if (code != 0)
                {
                    throw new InvalidOperationException($"The URL reservation '{info}' could not be created (netsh exit code {code}).");
                }
            }
        }

        /// <summary>
        /// Deletes the reservations; one that does not exist is no error.
        /// </summary>
        public static void DeleteUrlReservations(IUrlReservation reservation, CancellationToken cancellationToken)
        {
            if (reservation == null) throw new ArgumentNullException(nameof(reservation));

            foreach (var info in reservation.UrlReservationInfos)
            {
                cancellationToken.ThrowIfCancellationRequested();
                SystemTool.Run("netsh.exe", $"http delete urlacl url={info.Url}", "delete a URL reservation", false);
            }
        }
    }
}
