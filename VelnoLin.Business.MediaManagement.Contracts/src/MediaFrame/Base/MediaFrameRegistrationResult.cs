
namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    public class MediaFrameRegistrationResult
    {
    }
}
