namespace VelnoLin.Tools.Extensions.Events
{
    /// <summary>
    /// An event published for a patient: its subscribers subscribe with the patient's selection
    /// guid and receive the publishes for that patient (and the ones for no patient), as
    /// <see cref="OwsCompositePresentationEvent{TPayload}"/> delivers them.
    /// </summary>
    public class OwsSelectiveCompositePresentationEvent<TPayload> : OwsCompositePresentationEvent<TPayload>
    {
    }
}
