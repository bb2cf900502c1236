
namespace VelnoLin.Business.MediaManagement.Contracts.Export
{
    public interface IImageViewExportProviderRegistrar
    {
    }
}
