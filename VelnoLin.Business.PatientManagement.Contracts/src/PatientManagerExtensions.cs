using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.Query;

namespace VelnoLin.Business.PatientManagement.Contracts
{
    /// <summary>
    /// Calls the members of <see cref="IExtendedPatientManager"/> on an <see cref="IPatientManager"/>;
    /// a manager that does not implement them throws a <see cref="NotSupportedException"/>.
    /// </summary>
    public static class PatientManagerExtensions
    {
        /// <summary>
        /// Argument checks are left to the extended manager; only the manager itself is checked
        /// here.
        /// </summary>
        public static IPatientEditModel GetEditModel(this IPatientManager patientManager, IPatientModel patient)
        {
            return Extended(patientManager).GetEditModel(patient);
        }

        public static IPatientModel TryGetPatient(this IPatientManager patientManager, int patientId, bool includeDeleted)
        {
            return Extended(patientManager).TryGetPatient(patientId, includeDeleted);
        }

        public static Task<IPatientModel> TryGetPatientAsync(this IPatientManager patientManager, Guid patientGuid, bool includeDeleted, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Extended(patientManager).TryGetPatientAsync(patientGuid, includeDeleted, cancellationToken);
        }

        public static Task<int> GetPatientCountAsync(this IPatientManager patientManager, QueryList query, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Extended(patientManager).GetPatientCountAsync(query, cancellationToken);
        }

        public static int GetPatientDisplayableMediaCount(this IPatientManager patientManager, IPatientModel patientModel, bool includeDeleted)
        {
            return Extended(patientManager).GetPatientDisplayableMediaCount(patientModel, includeDeleted);
        }

        public static Task<MemoryStream> TryGetPatientImageAsync(this IPatientManager patientManager, Guid patientGuid, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Extended(patientManager).TryGetPatientImageAsync(patientGuid, cancellationToken);
        }

        public static Task<IPatientModel> CreateOrUpdateAsync(this IPatientManager patientManager, IPatientEditModel patientEditModel, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Extended(patientManager).CreateOrUpdateAsync(patientEditModel, cancellationToken);
        }

        public static Task DeletePatientAsync(this IPatientManager patientManager, IPatientModel patientModel, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Extended(patientManager).DeletePatientAsync(patientModel, cancellationToken);
        }

        private static IExtendedPatientManager Extended(IPatientManager patientManager)
        {
            // Checked first, because a null manager would otherwise reach GetType in the message
            // and throw NullReferenceException.
            if (patientManager == null) throw new ArgumentNullException(nameof(patientManager));

            // The test runs on every call, so a manager lacking the extended members fails at the
            // call rather than when it is obtained. The message names the runtime type.
            return patientManager as IExtendedPatientManager
                   ?? throw new NotSupportedException($"The patient manager {patientManager.GetType().FullName} does not implement {nameof(IExtendedPatientManager)}.");
        }
    }
}
