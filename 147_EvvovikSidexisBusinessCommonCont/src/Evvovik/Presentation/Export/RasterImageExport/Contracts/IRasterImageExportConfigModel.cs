/*
 * Editable raster export settings (directory, 2D raw data flag, default output profile), read and
 * written explicitly through LoadConfiguration and SaveConfiguration.
 */
using Evvovik.Presentation.Export.Configuration;

namespace Evvovik.Presentation.Export.RasterImageExport.Contracts
{
    public interface IRasterImageExportConfigModel
    {
        string ExportDirectory { get; set; }

        bool IncludeRawdataFor2D { get; set; }

        OutputProfile DefaultOutputProfile { get; set; }

        void LoadConfiguration();

        void SaveConfiguration();
    }
}
