using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Shell.Widgets.Contracts.Events.CollectWidgetEvents
{
    /// <summary>
    /// Asks the widget collect policies to collect their widgets anew (payload unused).
    /// </summary>
    public class RefreshCollectWidgets : OwsCompositePresentationEvent<object>
    {
    }
}
