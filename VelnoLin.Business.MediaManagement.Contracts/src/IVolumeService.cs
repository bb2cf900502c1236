
namespace VelnoLin.Business.MediaManagement.Contracts
{
    /// <summary>
    /// Loads and stores volume data.
    /// </summary>
    public interface IVolumeService
    {
        string TryGetVolumeMainPath(string virtualPath, string fileType);

        string GetXGFbpParamsXml(string volumePath);
    }
}
