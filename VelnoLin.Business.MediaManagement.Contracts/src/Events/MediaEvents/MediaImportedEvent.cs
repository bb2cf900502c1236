using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents
{
    /// <summary>
    /// Published when media were imported.
    /// </summary>
    public class MediaImportedEvent : OwsCompositePresentationEvent<MediaImportInfo>
    {
    }
}
