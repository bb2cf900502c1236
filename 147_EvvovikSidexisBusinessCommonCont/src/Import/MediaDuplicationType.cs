namespace Evvovik.Sidexis.Business.Common.Contracts.Import
{
    public enum MediaDuplicationType
    {
        /// <summary>
        /// The default value is NoDuplication.
        /// </summary>
        NoDuplication,
        IsDuplicationOfExistingMediaGuid,
        IsDuplicationOfExistingMediaHash,
        IsDuplicationOfAnotherImportMedia,

        /// <summary>
        /// The short names the Sidexis import uses: None is NoDuplication, WithinImport is a repeat
        /// of another item of the same import.
        /// </summary>
        None = NoDuplication,
        WithinImport = IsDuplicationOfAnotherImportMedia,

        /// <summary>
        /// A medium of the item is already stored (found by guid or by content hash).
        /// </summary>
        Data = 4,

        /// <summary>
        /// The item replaces the stored medium and keeps its identifiers instead of being
        /// imported as a copy.
        /// </summary>
        Overwrite = 5
    }
}
