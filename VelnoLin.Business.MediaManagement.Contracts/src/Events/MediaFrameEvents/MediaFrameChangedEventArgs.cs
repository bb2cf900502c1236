
namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaFrameEvents
{
    public class MediaFrameChangedEventArgs
    {
    }
}
