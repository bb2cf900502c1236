using System;
using System.Collections.Generic;
using Evvovik.Sidexis.Business.Common.Contracts.Import;

namespace Evvovik.Business.Import
{
    /// <summary>
    /// Implements the <see cref="IImportResult"/> interface.
    /// </summary>
    public partial class ImportResult : IImportResult
    {
        /// <summary>
        /// The four lists are created once in the constructor and never replaced, so callers fill
        /// them in place and a reference taken early stays current.
        /// </summary>
        private readonly List<string> _importedFiles;

        /// <summary>
        /// Gets a list to which imported file paths can be added.
        /// </summary>
        public List<string> ImportedFiles
        {
            get { return _importedFiles; }
        }

        /// <summary>
        /// Holds the media identifiers of what was imported; it is filled independently of
        /// ImportedFiles, so the two counts need not match.
        /// </summary>
        private readonly List<Guid> _importedMediaGuids;

        /// <summary>
        /// Gets a list to which guid's of imported media can be added.
        /// </summary>
        public List<Guid> ImportedMediaGuids
        {
            get { return _importedMediaGuids; }
        }

        /// <summary>
        /// Duplicates and import errors are kept in separate lists so a caller can tell a skipped
        /// file from a failed one.
        /// </summary>
        private readonly List<string> _notImportedDuplicates;

        /// <summary>
        /// Gets a list to which file paths of not imported media due to duplicates can be added.
        /// </summary>
        public List<string> NotImportedDuplicates
        {
            get { return _notImportedDuplicates; }
        }

        private readonly List<string> _notImportedFilesDueToImportError;

        /// <summary>
        /// Gets a list to which file paths of not imported media due to errors during the importing process can be added.
        /// </summary>
        public List<string> NotImportedFilesDueToImportError
        {
            get { return _notImportedFilesDueToImportError; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportResult"/> class.
        /// </summary>
        public ImportResult()
        {
            // Every list starts empty rather than null, so readers can enumerate without null
            // checks.
            _importedFiles = new List<string>();
            _importedMediaGuids = new List<Guid>();
            _notImportedDuplicates = new List<string>();
            _notImportedFilesDueToImportError = new List<string>();
        }
    }
}
