using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Sidexis.Business.Common.Contracts.CommonEvents
{
    /// <summary>
    /// Published when a new patient was created and saved; the payload is the new patient.
    /// </summary>
    public class PatientCreatedEvent : OwsCompositePresentationEvent<IPatientModel>
    {
    }
}
