// Stands in for DicomFileWrapper.DicomTag of the native-backed DicomFileWrapper assembly (part 002, which
// stays out of the build): one keyword/value item of a DICOM sequence.
namespace DicomFileWrapper
{
    public struct DicomTag
    {
        /// <summary>The DICOM keyword of the attribute, e.g. "CodeValue".</summary>
        public string Key { get; set; }

        /// <summary>The attribute value as DICOM text (multi-values separated by a backslash).</summary>
        public string Value { get; set; }
    }
}
