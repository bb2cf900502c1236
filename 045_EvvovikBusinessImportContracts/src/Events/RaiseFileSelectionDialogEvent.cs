/*
 * Declares an event type whose payload is a RaiseFileSelectionDialogEventArgs, adding no members.
 */
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Business.Import.Contracts.Events
{
    public class RaiseFileSelectionDialogEvent : OwsCompositePresentationEvent<RaiseFileSelectionDialogEventArgs>
    { }
}
