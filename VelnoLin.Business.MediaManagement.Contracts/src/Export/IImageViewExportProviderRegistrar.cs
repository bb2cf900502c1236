
namespace VelnoLin.Business.MediaManagement.Contracts.Export
{
    /// <summary>
    /// Takes the providers whose views the image export offers besides the workspaces' own.
    /// </summary>
    public interface IImageViewExportProviderRegistrar
    {
        void RegisterProvider(IImageViewExportProvider provider);
    }
}
