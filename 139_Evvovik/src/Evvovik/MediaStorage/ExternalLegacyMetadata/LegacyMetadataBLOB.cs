using VelnoLin.Business.Model.Contracts.ExternalMetadata;

namespace Evvovik.MediaStorage.ExternalLegacyMetadata
{
    /// <summary>
    /// BLOB class that is serializable and can contain streams
    /// </summary>
    [ContainsSerializableStreams]
    public class LegacyMetadataBLOB
    {
        private string _name;
        private SerializableStream _rawBlob;
        private string _fileName;

        /// <summary>
        /// Constructor
        /// </summary>
        public LegacyMetadataBLOB()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary> 
        /// <param name="name">object name</param>
        /// <param name="filename">filename</param>
        public LegacyMetadataBLOB(string name, string filename)
        {
            // RawBlob is not set here and stays null until assigned.
            Name = name;
            FileName = filename;
        }

        /// <summary>
        /// Blob name
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Blob bytes...
        /// </summary>
        public SerializableStream RawBlob
        {
            // May be null when the blob was built without content.
            get { return _rawBlob; }
            set { _rawBlob = value; }
        }

        /// <summary>
        /// Filename the blob was stored into
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }
    }
}
