using Evvovik.Api.Common.V2.DomainModel;

namespace Evvovik.Api.Common.V2.Shell
{
    /// <summary>
    /// Provides operations for accessing information in the context of the current application instance.
    /// These operations are not intended to be used to get general information from the system.
    /// </summary>
    public interface IApplicationState
    {
        /// <summary>
        /// Try to get the current selected <see cref="IPatientSummary"/>.
        /// </summary>
        /// <remarks>
        /// On workplaces on the left hand of the administration '=Schreibtisch', and in the rendering app you get null.
        /// </remarks>
        /// <returns>The selected patient summary, if a patient is currently selected, otherwise null.</returns>
        IPatientSummary TryGetCurrentPatient();
    }
}
