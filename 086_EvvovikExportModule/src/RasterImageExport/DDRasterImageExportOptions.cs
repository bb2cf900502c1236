/*
 * Exposes the station-specific setting for including 2D raw data, reading it through categorized
 * configuration each time it is asked for.
 */
using Evvovik.ExportModule.ExportOverview;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.ExportModule.RasterImageExport
{
    public class DDRasterImageExportOptions : IDDRasterImageExportOptions
    {
        private readonly IOwsCategorizedConfiguration _categorizedConfiguration;

        public DDRasterImageExportOptions(IOwsCategorizedConfiguration categorizedConfiguration)
        {
            _categorizedConfiguration = categorizedConfiguration;
        }

        /// <summary>
        /// The configuration is loaded again on every read, so a changed station setting takes
        /// effect without rebuilding this object.
        /// </summary>
        public bool IncludeRawdataFor2D => _categorizedConfiguration.LoadStationSpecificConfigurationFor<CommonExportConfiguration>().IncludeRawdataFor2D;
    }
}
