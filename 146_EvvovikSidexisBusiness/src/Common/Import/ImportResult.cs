/*
 * Records an import's outcome as lists of imported file paths, media models and Guids, skipped
 * duplicates by path and by Guid, and files that failed to import. Each getter returns the same
 * list instance, so callers fill the result by adding to those lists.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using Evvovik.Sidexis.Business.Common.Contracts.Import;

namespace Evvovik.Sidexis.Business.Common.Import
{
    public class ImportResult : IImportResult
    {
        private readonly List<string> _importedFiles;
        private readonly List<Guid> _importedMediaGuids;
        /// <summary>
        /// Duplicates are kept by path here and by Guid in the next list, and nothing in this class
        /// keeps the two in step.
        /// </summary>
        private readonly List<string> _notImportedDuplicates;
        private readonly List<Guid> _notImportedDuplicateGuids;
        private readonly List<string> _notImportedFilesDueToImportError;

        /// <summary>
        /// Every list starts empty, so readers of a result that had no imports get empty lists
        /// rather than null.
        /// </summary>
        public ImportResult()
        {
            _importedFiles = new List<string>();
            ImportedMedia = new List<IMediaBaseModel>();
            _importedMediaGuids = new List<Guid>();
            _notImportedDuplicates = new List<string>();
            _notImportedDuplicateGuids = new List<Guid>();
            _notImportedFilesDueToImportError = new List<string>();
        }

        public List<string> ImportedFiles
        {
            get { return _importedFiles; }
        }

        /// <summary>
        /// Set only in the constructor.
        /// </summary>
        public List<IMediaBaseModel> ImportedMedia { get; private set; }

        public List<Guid> ImportedMediaGuids
        {
            get { return _importedMediaGuids; }
        }

        public List<string> NotImportedDuplicates
        {
            get { return _notImportedDuplicates; }
        }

        public List<Guid> NotImportedDuplicateGuids
        {
            get { return _notImportedDuplicateGuids; }
        }

        public List<string> NotImportedFilesDueToImportError
        {
            get { return _notImportedFilesDueToImportError; }
        }
    }
}
