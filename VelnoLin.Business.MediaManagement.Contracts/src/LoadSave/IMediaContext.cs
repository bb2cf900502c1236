
namespace VelnoLin.Business.MediaManagement.Contracts.LoadSave
{
    /// <summary>
    /// The services a medium works with.
    /// </summary>
    public interface IMediaContext
    {
    }
}
