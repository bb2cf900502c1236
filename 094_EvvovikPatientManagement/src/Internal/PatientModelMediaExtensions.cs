using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.PatientManagement.Internal
{
    /// <summary>
    /// Whether a patient has media that can be shown.
    /// </summary>
    internal static class PatientModelMediaExtensions
    {
        /// <summary>
        /// True if the patient has a medium that is not hidden (and, with
        /// <paramref name="excludeDeleted"/>, not deleted). With its media loaded, the patient's
        /// media list tells; otherwise the date of its latest medium does (none: no media).
        /// </summary>
        public static Task<bool> GetHasDisplayableMediaAsync(this IPatientModel patient, bool excludeDeleted, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (patient == null)
            {
                return Task.FromResult(false);
            }

            if (patient.HasMediaLoaded)
            {
                return Task.FromResult(patient.MediaList.Any(medium => medium != null && !medium.IsHidden && (!excludeDeleted || !medium.IsDeleted)));
            }

            return Task.FromResult(patient.LatestMediaDate.HasValue);
        }
    }
}
