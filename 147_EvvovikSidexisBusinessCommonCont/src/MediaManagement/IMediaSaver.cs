using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using System.Collections.Generic;

namespace  Evvovik.Sidexis.Business.Common.Contracts.MediaManagement
{
    /// <summary>
    /// Saves a complete media tree, according to the specified save and archive modes.
    /// Assumes that all media in the tree is ready for saving.
    /// </summary>
    public interface IMediaSaver
    {
        /// <summary>
        /// Saves a complete media tree, according to the specified save and archive modes.
        /// Assumes that all media in the tree is ready for saving and all integrity checks passed. Does not create the preview image.
        /// Does only save, but not publish the tree, therefore the root content has to be published in a package afterwards.
        /// Does not raise any error if the tree does not need to be saved, or does not need to be archived. Will not delete any resources.
        /// </summary>
        /// <param name="root">The root of the canonical media tree.</param>
        /// <param name="keepMediaStateIncomplete">Keep the media state incomplete during save.</param>
        /// <returns>List of saved media.</returns>
        List<IMediaBaseModel> SaveTreeOnly(
            IMediaBaseModelRoot root,
            bool keepMediaStateIncomplete = false);

        /// <summary>
        /// Unlike SaveTreeOnly, this also generates the preview image.
        /// </summary>
        void SaveTreeAndGeneratePreview(IMediaBaseModelRoot root);
    }
}
