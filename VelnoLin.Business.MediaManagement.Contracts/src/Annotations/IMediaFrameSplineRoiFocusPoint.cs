
namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// A marker interface that declares no members.
    /// </summary>
    public interface IMediaFrameSplineRoiFocusPoint
    {
    }
}
