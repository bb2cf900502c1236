
namespace VelnoLin.Business.MediaManagement.Contracts.LoadSave
{
    /// <summary>
    /// Declares no members, so implementing it adds no obligations.
    /// </summary>
    public interface IMediaBaseDescriptorFactoryInternal
    {
    }
}
