/*
 * Versionable configuration holding a key/value section and a last run time; ToString writes the
 * section out as a header line followed by one indented line per entry.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.Emigration
{
    using VelnoLin.Business.Model.Contracts.Configuration;
    using Evvovik.Sidexis.Business.Common.Contracts.Tools;
    using System;
    using System.Text;

    public class EmigrationConfiguration : IVersionableConfiguration
    {
        public EmigrationConfiguration()
        {
            // ToString enumerates the dictionary without a null check, so it starts out empty here
            // and must not be set to null.
            SiFileDbIni_EmigrationSection = new SerializableDictionary<string, string>();
        }

        public DateTime LastRunDateTime;

        public string TypeIdentifier => "EmigrationConfiguration";

        public SerializableDictionary<string, string> SiFileDbIni_EmigrationSection { get; set; }

        public override string ToString()
        {
            StringBuilder sbTmp = new StringBuilder("SiFileDbIni_EmigrationSection:\r\n");

            // Example: an entry with key "A" and value "1" adds "  A = 1" and a CRLF after the
            // header line.
            foreach (var item in SiFileDbIni_EmigrationSection)
            {
                sbTmp.Append("  ");
                sbTmp.Append(item.Key);
                sbTmp.Append(" = ");
                sbTmp.Append(item.Value);
                sbTmp.Append("\r\n");
            }

            return sbTmp.ToString();
        }
    }
}
