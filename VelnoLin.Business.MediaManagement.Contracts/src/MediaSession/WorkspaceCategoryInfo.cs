
namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    public class WorkspaceCategoryInfo
    {
    }
}
