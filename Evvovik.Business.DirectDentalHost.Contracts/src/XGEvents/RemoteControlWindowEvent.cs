using Evvovik.Sidexis.Business.Common.Contracts.Events;
using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Business.DirectDentalHost.Contracts.XGEvents
{
    /// <summary>
    /// Published with each window message the legacy host forwards for remote control
    /// (message id, wParam, lParam).
    /// </summary>
    public class RemoteControlWindowEvent : OwsCompositePresentationEvent<RemoteControlWindowMessage>
    {
    }
}
