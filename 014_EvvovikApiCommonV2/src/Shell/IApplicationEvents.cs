using System;

namespace Evvovik.Api.Common.V2.Shell
{
    /// <summary>
    /// Provides notifications belonging to user events affecting the shell level.
    /// </summary>
    public interface IApplicationEvents
    {
        /// <summary>
        /// Registers for patient registration event.
        /// </summary>
        /// <param name="callback">Lambda expression that takes the payload as parameter</param>
        /// <returns>An <see cref="IDisposable"/> instance to remove the registration at any time.</returns>
        IDisposable RegisterForPatientRegistration(Action<PatientRegisteredPayload> callback);

        /// <summary>
        /// Registers for patient modification event.
        /// </summary>
        /// <param name="callback">Lambda expression that takes the payload as parameter</param>
        /// <returns>An <see cref="IDisposable"/> instance to remove the registration at any time.</returns>
        IDisposable RegisterForPatientModification(Action<PatientModifiedPayload> callback);
    }
}
