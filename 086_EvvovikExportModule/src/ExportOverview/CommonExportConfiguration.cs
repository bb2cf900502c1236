/*
 * Holds a versionable configuration with a single flag that a new instance sets to true.
 */
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.ExportModule.ExportOverview
{
    public class CommonExportConfiguration : IVersionableConfiguration
    {
        public CommonExportConfiguration()
        {
            IncludeRawdataFor2D = true;
        }

        public string TypeIdentifier
        {
            // The same constant string for every instance.
            get { return "CommonExportConfiguration"; }
        }

        public bool IncludeRawdataFor2D { get; set; }
    }
}
