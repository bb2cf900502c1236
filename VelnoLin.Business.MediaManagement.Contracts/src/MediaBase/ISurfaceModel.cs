
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// A surface (mesh) medium of a CAD/CAM case.
    /// </summary>
    public interface ISurfaceModel : IMeshModel
    {
    }
}
