/*
 * Declares an event type whose payload is an IPatientModel; it adds no members.
 */
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Business.Import.Contracts.Events
{
    public class PatientSelectedEvent : OwsCompositePresentationEvent<IPatientModel>
    { }
}
