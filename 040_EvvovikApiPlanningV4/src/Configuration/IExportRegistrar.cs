using Evvovik.Api.Planning.V4.Contracts.Export;

namespace Evvovik.Api.Planning.V4.Configuration
{
    /// <summary>
    /// Takes the exports an extension module offers in the program's export area.
    /// </summary>
    public interface IExportRegistrar
    {
        void RegisterCustomExport(CustomExportConfiguration customExportConfiguration);
    }
}
