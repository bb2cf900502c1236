namespace Evvovik.MediaStorage.RawInfo
{
    /// <summary>
    ///     Raw info for acquisitions media originally delivered through a DICOM connection
    /// </summary>
    public class DicomRawInfo
    {
        /// <summary>
        /// Stored and returned by reference, so callers that change the array change the stored
        /// header.
        /// </summary>
        private byte[] _dicomHeader;

        /// <summary>
        ///     The DICOM header - clears pixel data
        /// </summary>
        public byte[] DicomHeader
        {
            get { return _dicomHeader; }
            set { _dicomHeader = value; }
        }
    }
}
