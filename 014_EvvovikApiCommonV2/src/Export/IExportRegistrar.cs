namespace Evvovik.Api.Common.V2.Export
{
    /// <summary>
    /// Provides functionality to register export plugins.
    /// </summary>
    public interface IExportRegistrar
    {
        /// <summary>
        /// Registers an <see cref="ExportConfiguration"/>.
        /// </summary>
        /// <param name="exportConfiguration">The <see cref="ExportConfiguration"/>.</param>
        void RegisterExport(ExportConfiguration exportConfiguration);
    }
}
