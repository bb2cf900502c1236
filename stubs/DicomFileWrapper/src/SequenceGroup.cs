// Stands in for DicomFileWrapper.SequenceGroup of the native-backed DicomFileWrapper assembly (part 002,
// which stays out of the build): a nested sequence (keyword) holding one item of tags.
namespace DicomFileWrapper
{
    public struct SequenceGroup
    {
        /// <summary>The DICOM keyword of the nested sequence, e.g. "PixelMeasuresSequence".</summary>
        public string Key { get; set; }

        /// <summary>The tags of the sequence's single item.</summary>
        public DicomTag[] Values { get; set; }
    }
}
