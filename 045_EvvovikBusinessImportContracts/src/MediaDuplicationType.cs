using System;

namespace Evvovik.Business.Import.Contracts
{
    /// <summary>
    /// NoDuplication is member 0, so it is the value of a default MediaDuplicationType. Reordering
    /// the members changes their numeric values and also which member is the default.
    /// </summary>
    public enum MediaDuplicationType
    {
        /// <summary>
        /// No duplication is present <see cref="IMediaImportItem"/> was not found 
        /// in the database nor has it already been added to the current
        /// import
        /// </summary>
        NoDuplication,
        /// <summary>
        /// The item matches a <see cref="IMediaImportItem.MediaInfo"/> that is already
        /// present in the database, i.e. the same <see cref="IMediaModel.Guid"/>.
        /// </summary>
        IsDuplicationOfExistingMediaGuid,
        /// <summary>
        /// The item matches a <see cref="IMediaImportItem.MediaInfo"/> that is already
        /// present in the database, i.e. the same <see cref="IMediaModel.Hash"/>.
        /// </summary>
        IsDuplicationOfExistingMediaHash,
        /// <summary>
        /// The item matches a <see cref="IMediaImportItem.MediaInfo"/> that already
        /// exists in the current import, i.e. the same <see cref="IMediaModel.Guid"/> or
        /// <see cref="IMediaModel.Hash"/>.
        /// </summary>
        IsDuplicationOfAnotherImportMedia,
    }
}
