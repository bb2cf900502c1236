
namespace VelnoLin.Business.MediaManagement.Contracts.Events.PresentationSettingsEvents
{
    /// <summary>
    /// The focus point line thickness before and after a change.
    /// </summary>
    public sealed class FocusPointLineThicknessChangedEventArgs
    {
        public FocusPointLineThicknessChangedEventArgs(double oldValue, double newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public double OldValue { get; }

        public double NewValue { get; }
    }
}
