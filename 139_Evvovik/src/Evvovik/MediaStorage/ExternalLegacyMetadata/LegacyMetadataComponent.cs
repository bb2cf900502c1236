using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;

namespace Evvovik.MediaStorage.ExternalLegacyMetadata
{
    /// <summary>
    /// Marked as holding streams because Blobs carries LegacyMetadataBLOB objects with
    /// SerializableStream content.
    /// </summary>
    [ContainsSerializableStreams]
    public class LegacyMetadataComponent
    {
        private string _name;
        private List<LegacyMetadataProperty> _props;
        private List<LegacyMetadataBLOB> _blobs;

        /// <summary>
        /// Name of Component
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Association list of Properties
        /// </summary>
        public List<LegacyMetadataProperty> Props
        {
            get { return _props; }
            set { _props = value; }
        }

        /// <summary>
        /// List of children binary large objects, if any
        /// </summary>
        public List<LegacyMetadataBLOB> Blobs
        {
            get { return _blobs; }
            set { _blobs = value; }
        }
    }
}
