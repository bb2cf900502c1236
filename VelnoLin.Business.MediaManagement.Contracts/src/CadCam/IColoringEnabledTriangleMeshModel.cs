
namespace VelnoLin.Business.MediaManagement.Contracts.CadCam
{
    /// <summary>
    /// A marker interface that declares no members.
    /// </summary>
    public interface IColoringEnabledTriangleMeshModel
    {
    }
}
