using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.PresentationSettingsEvents
{
    /// <summary>
    /// Published when the configured line thickness of focus points changes.
    /// </summary>
    public class FocusPointLineThicknessChangedEvent : OwsCompositePresentationEvent<FocusPointLineThicknessChangedEventArgs>
    {
    }
}
