
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Creates new, empty media models for a media descriptor.
    /// </summary>
    public interface IMediaFactory
    {
        T CreateMediaModel<T>(string descriptorLogicalName) where T : class, IMediaBaseModel;
    }
}
