
namespace VelnoLin.Business.MediaManagement.Contracts.Viewset
{
    /// <summary>
    /// Declares no members, so implementing it adds no obligations.
    /// </summary>
    public interface IViewsetMutationService
    {
    }
}
