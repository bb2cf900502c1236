using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace Evvovik.Business.Import
{
    /// <summary>
    /// The two lists the newer <see cref="Evvovik.Sidexis.Business.Common.Contracts.Import.IImportResult"/> adds:
    /// like the other lists they start empty and are filled in place by callers.
    /// </summary>
    public partial class ImportResult
    {
        private readonly List<IMediaBaseModel> _importedMedia = new List<IMediaBaseModel>();

        private readonly List<Guid> _notImportedDuplicateGuids = new List<Guid>();

        /// <summary>
        /// Gets a list to which imported media models can be added.
        /// </summary>
        public List<IMediaBaseModel> ImportedMedia
        {
            get { return _importedMedia; }
        }

        /// <summary>
        /// Gets a list to which guid's of media not imported as duplicates can be added.
        /// </summary>
        public List<Guid> NotImportedDuplicateGuids
        {
            get { return _notImportedDuplicateGuids; }
        }
    }
}
