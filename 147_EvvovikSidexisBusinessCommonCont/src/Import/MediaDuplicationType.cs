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
        IsDuplicationOfAnotherImportMedia
    }
}
