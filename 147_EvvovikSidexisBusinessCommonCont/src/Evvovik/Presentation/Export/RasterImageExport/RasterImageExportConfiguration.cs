/*
 * Versioned raster export configuration whose constructor fills in defaults. The export directory
 * is set to a folder under the common application data folder, which is created on disk if absent.
 * Raw data is included for 2D images. DefaultOutputProfile starts null.
 */
using System;
using VelnoLin.Business.Model.Contracts.Configuration;
using Evvovik.Presentation.Export.Configuration;

using System.IO;

namespace Evvovik.Presentation.Export.RasterImageExport
{
    public class RasterImageExportConfiguration : IVersionableSidexisConfiguration
    {
        /// <summary>
        /// Creates the default configuration.
        /// </summary>
        public RasterImageExportConfiguration()
        {
            // ExportDirectory is still null at this point, and Directory.Exists returns false for
            // null, so this branch runs on every construction.
            if (!Directory.Exists(ExportDirectory))
            {
                var sidexisExport = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evvovik", "SidexisExport");
                if (!Directory.Exists(sidexisExport))
                {
                    Directory.CreateDirectory(sidexisExport);
                }
                // Values assigned later, for example by a deserializer, overwrite this default
                // after the constructor has already created the folder.
                ExportDirectory = sidexisExport;
            }
            IncludeRawdataFor2D = true;
        }

        #region Implementation of IVersionableSidexisConfiguration

        public string TypeIdentifier { get { return "RasterImageExportConfiguration"; } }

        public bool IsRelevantForNotification { get { return false; } }

        #endregion

        public string ExportDirectory { get; set; }

        public OutputProfile DefaultOutputProfile { get; set; }

        public bool IncludeRawdataFor2D { get; set; }
    }
}
