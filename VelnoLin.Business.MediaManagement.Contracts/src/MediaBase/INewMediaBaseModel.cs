
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// A newly created medium that is not stored yet.
    /// </summary>
    public interface INewMediaBaseModel : IMediaBaseModel
    {
    }
}
