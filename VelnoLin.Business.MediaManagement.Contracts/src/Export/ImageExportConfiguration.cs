
namespace VelnoLin.Business.MediaManagement.Contracts.Export
{
    /// <summary>
    /// Has no members, so an instance carries no settings.
    /// </summary>
    public class ImageExportConfiguration
    {
    }
}
