/*
 * Carries flat legacy settings, such as names, flags, a rotation and integer sizes, alongside a
 * list of key/value properties.
 */
using System.Collections.Generic;

namespace Evvovik.MediaStorage.ExternalLegacyMetadata
{
    public class LegacyMetadataTakeFrame
    {
        public LegacyMetadataTakeFrame()
        {
            // Only Properties is initialized; the string fields, Guid included, stay null, and
            // numbers and flags default to zero and false.
            Properties = new List<LegacyMetadataProperty>();
        }

        public string Appearance { get; set; }
        public int ID { get; set; }
        public bool ImageDisplayMaximized { get; set; }
        public bool Modified { get; set; }
        public string Name { get; set; }
        public List<LegacyMetadataProperty> Properties { get; set; }
        public string Reason { get; set; }
        public string Regio { get; set; }
        public double Rotation { get; set; }
        public int RulerVisible { get; set; }
        public string Title { get; set; }
        public int TitleHeight { get; set; }
        public string Type { get; set; }
        public string Guid { get; set; }
        public bool IsActiveTakeFrame { get; set; }
    }
}
