/*
 * Named export profile whose identity is its integer Key alone. Equals and GetHashCode both use
 * only Key, so two profiles with the same Key but different names or settings compare equal and
 * share a hash bucket. ToString returns ProfileName, which may be null.
 */
using System;

namespace Evvovik.Presentation.Export.Configuration
{
    public class OutputProfile
    {
        public int Key { get; set; }

        public ProfileType ProfileType { get; set; }

        public string ProfileName { get; set; }

        public Guid ExportFormatGuid { get; set; }

        public string VolumeType { get; set; }

        public string ScanType { get; set; }

        public string ReportType { get; set; }

        public string AudioType { get; set; }

        public bool Anonymize { get; set; }

        public override bool Equals(object obj)
        {
            // The is test also accepts derived types, so a subclass instance with the same Key
            // counts as equal.
            if (obj == null || obj is OutputProfile == false)
            {
                return false;
            }
            return ((OutputProfile) obj).Key == Key;
        }

        public override int GetHashCode()
        {
            return Key.GetHashCode();
        }

        public override string ToString()
        {
            return ProfileName;
        }
    }

    public enum ProfileType
    {
        /// <summary>
        /// Each member carries a StringValue attribute equal to its own name.
        /// </summary>
        [StringValue("TwoD")] TwoD,
        [StringValue("Email")] Email,
        [StringValue("Volume")] Volume,
        [StringValue("DataTransfer")] DataTransfer
    }
}
