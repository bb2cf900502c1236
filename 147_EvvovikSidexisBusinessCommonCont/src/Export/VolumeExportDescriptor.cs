/*
 * Immutable volume export request with the same directory, media name and facescan OBJ flag as
 * SidexisVolumeExportDescriptor. It adds a DICOM export format, a third-party export switch and a
 * third-party profile name. Its Guid is generated per instance, and every field is readonly with a
 * getter only.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Export
{
    using System;
    using VelnoLin.Tools;

    public class VolumeExportDescriptor : IVolumeExportDescriptor, IIdentifyable
    {
        private readonly Guid _guid;
        private readonly string _exportDirectory;
        private readonly string _exportedMediaName;
        private readonly VolumeDicomExportFormat _volumeDicomExportFormat;
        private readonly bool _exportFileFormatFacescanObj;
        private readonly bool _enableThirdPartyVolumeExport;
        private readonly string _thirdPartyVolumeExportProfileName;

        public VolumeExportDescriptor(string exportDirectory, string exportedMediaName, VolumeDicomExportFormat volumeDicomExportFormat, bool exportFileFormatFacescanObj, bool enableThirdPartyVolumeExport, string thirdPartyVolumeExportProfileName)
        {
            // A new Guid is created per construction, never taken from the caller, so two requests
            // with equal settings remain distinguishable.
            _guid = Guid.NewGuid();
            _exportDirectory = exportDirectory;
            _exportedMediaName = exportedMediaName;
            _volumeDicomExportFormat = volumeDicomExportFormat;
            _exportFileFormatFacescanObj = exportFileFormatFacescanObj;
            _enableThirdPartyVolumeExport = enableThirdPartyVolumeExport;
            // The profile name is stored exactly as given, whatever the enable flag says; this
            // class does not tie the two values together.
            _thirdPartyVolumeExportProfileName = thirdPartyVolumeExportProfileName;
        }

        public Guid Guid
        {
            get { return _guid; }
        }

        public string ExportDirectory
        {
            get { return _exportDirectory; }
        }

        public string ExportedMediaName
        {
            get { return _exportedMediaName; }
        }

        /// <summary>
        /// Exposed as DicomExportFormat, although the backing field and constructor parameter are
        /// named volumeDicomExportFormat.
        /// </summary>
        public VolumeDicomExportFormat DicomExportFormat
        {
            get { return _volumeDicomExportFormat; }
        }

        public bool ExportFileFormatFacescanObj
        {
            get { return _exportFileFormatFacescanObj; }
        }

        public bool EnableThirdPartyVolumeExport
        {
            get { return _enableThirdPartyVolumeExport; }
        }

        public string ThirdPartyVolumeExportProfileName
        {
            get { return _thirdPartyVolumeExportProfileName; }
        }
    }
}
