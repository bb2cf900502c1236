/*
 * Declares an event type whose payload is a RaiseShowVolumeOrMultipleFileSelectionDialogEventArgs,
 * adding no members of its own.
 */
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Business.Import.Contracts.Events
{
    public class RaiseShowVolumeOrMultipleFileSelectionDialogEvent : OwsCompositePresentationEvent<RaiseShowVolumeOrMultipleFileSelectionDialogEventArgs>
    { }
}
