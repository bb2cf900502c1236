namespace Evvovik.Api.Planning.V5.Configuration
{
    /// <summary>
    /// Takes the exports an extension module offers in the program's export area.
    /// </summary>
    public interface IExportRegistrar
    {
        void RegisterCustomExport(CustomExportConfiguration customExportConfiguration);
    }
}
