using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.Images
{
    /// <summary>
    /// Published when the preview image of a medium was (re)generated.
    /// </summary>
    public class PreviewImageChangedEvent : OwsCompositePresentationEvent<PreviewImageChangedArgs>
    {
    }
}
