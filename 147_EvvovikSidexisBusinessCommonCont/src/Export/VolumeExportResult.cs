/*
 * Immutable outcome of one volume export. It is keyed by the export's unique id and holds a
 * success flag, the resulting file name and an error text.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Export
{
    using System;

    public class VolumeExportResult
    {
        private readonly Guid _exportUId;
        private readonly bool _exportedSuccessfully;
        private readonly string _fileName;
        private readonly string _exportError;

        public VolumeExportResult(Guid exportUId, bool exportedSuccessfully, string fileName, string exportError = null)
        {
            _exportUId = exportUId;
            _exportedSuccessfully = exportedSuccessfully;
            _fileName = fileName;
            // A null error, which is also the default, is stored as an empty string. ExportError
            // is therefore never null, and a result built without an error reports the empty
            // string.
            _exportError = exportError ?? string.Empty;
        }

        public Guid ExportUId
        {
            get { return _exportUId; }
        }

        public bool ExportedSuccessfully
        {
            get { return _exportedSuccessfully; }
        }

        public string FileName
        {
            get { return _fileName; }
        }

        public string ExportError
        {
            get { return _exportError; }
        }
    }
}
