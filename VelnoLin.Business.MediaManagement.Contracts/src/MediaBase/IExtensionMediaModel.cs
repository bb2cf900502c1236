
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// A medium attached as extension to another medium (e.g. a plan or a document).
    /// </summary>
    public interface IExtensionMediaModel : IMediaBaseModel
    {
    }
}
