namespace Evvovik.PatientManagement.Events
{
    using VelnoLin.Business.PatientManagement.Contracts.Events;
    using VelnoLin.Tools.Extensions.Events;

    /// <summary>
    /// Published when a patient was created; the patient displays check it against the ones they
    /// show.
    /// </summary>
    public class PatientCreatedEvent : OwsCompositePresentationEvent<PatientCreatedEventArgs>
    {
    }
}
