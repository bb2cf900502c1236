/*
 * Immutable volume export request. It holds the target directory, the exported media name and
 * whether to use the facescan OBJ format, and it identifies itself through a Guid. Every value is
 * set once in the constructor and exposed read-only.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Export
{
    using System;
    using VelnoLin.Tools;

    public class SidexisVolumeExportDescriptor : IVolumeExportDescriptor, IIdentifyable
    {
        private readonly Guid _guid;
        private readonly string _exportDirectory;
        private readonly string _exportedMediaName;
        private readonly bool _exportFileFormatFacescanObj;

        public SidexisVolumeExportDescriptor(string exportDirectory, string exportedMediaName, bool exportFileFormatFacescanObj)
        {
            // Each instance gets a new Guid, so two descriptors with identical settings still
            // count as distinct exports.
            _guid = Guid.NewGuid();
            _exportDirectory = exportDirectory;
            _exportedMediaName = exportedMediaName;
            _exportFileFormatFacescanObj = exportFileFormatFacescanObj;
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

        public bool ExportFileFormatFacescanObj
        {
            get { return _exportFileFormatFacescanObj; }
        }
    }
}
