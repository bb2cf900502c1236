/*
 * Outcome of an import: imported files, media and guids, duplicates skipped by name and by guid,
 * and files that failed with an import error.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Import
{
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using System;
    using System.Collections.Generic;

    public interface IImportResult
    {
        List<string> ImportedFiles { get; }
        List<IMediaBaseModel> ImportedMedia { get; }
        List<Guid> ImportedMediaGuids { get; }
        List<string> NotImportedDuplicates { get; }
        List<Guid> NotImportedDuplicateGuids { get; }
        List<string> NotImportedFilesDueToImportError { get; }
    }
}
