/*
 * Finds the outsourced media among the given containers and moves each distinct outsourced root
 * into its outsourcing directory through the relocator model. It then reloads the summaries of
 * those roots and builds typed trees from them. If any reloaded summary is still outsourced it
 * returns null. Otherwise it clears the media manager cache for each root, recreates preview
 * images while user input is locked, rebuilds the containers, and puts each rebuilt container in
 * place of the input container with the same hash.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Shell.Contracts.UserInput;
using Evvovik.Business.MediaRelocation.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaRelocation;

namespace Evvovik.Business.MediaRelocation.Client
{
    public class MediaRelocationClientWorkflow : IMediaRelocationWorkflow
    {
        private readonly IMediaRelocatorModel _mediaRelocator;
        private readonly IMediaSummaryGateway _mediaSummaryGateway;
        private readonly IMediaSummaryContainerBuilder _mediaSummaryContainerBuilder;
        private readonly IMediaManager _mediaManager;
        private readonly IUserInputController _userInputController;

        public MediaRelocationClientWorkflow(IMediaRelocatorModel mediaRelocator,
            IMediaSummaryGateway mediaSummaryGateway,
            IMediaSummaryContainerBuilder mediaSummaryContainerBuilder,
            IMediaManager mediaManager,
            IUserInputController userInputController)
        {
            _mediaRelocator = mediaRelocator;
            _mediaSummaryGateway = mediaSummaryGateway;
            _mediaSummaryContainerBuilder = mediaSummaryContainerBuilder;
            _mediaManager = mediaManager;
            _userInputController = userInputController;
        }

        public IReadOnlyCollection<IMediaSummaryContainer> TryMakeMediaAccessible(
            IReadOnlyCollection<IMediaSummaryContainer> media,
            IReadOnlyCollection<IRootTreeNode<TypedMediaSummary>> allOutsourcedRoots)
        {
            if (media == null)
            {
                return null;
            }

            // Distinct makes a root shared by several containers relocate only once.
            var outsourcedMediaRoots = media
                .Where(mediaSummaryContainer => mediaSummaryContainer.Info.IsOutsourced)
                .Select(mediaSummaryContainer => mediaSummaryContainer.ContainerContext.ContextRoot)
                .Distinct()
                .ToList();

            // With nothing outsourced the input is returned unchanged and no relocation, reload or
            // preview work happens.
            if (outsourcedMediaRoots.Any() == false)
            {
                return media;
            }

            outsourcedMediaRoots.ForEach(outsourcedRoot => _mediaRelocator.Relocate(outsourcedRoot, _mediaRelocator.GetOutsourcingDirectory(outsourcedRoot)));

            var mediaSummarySet =
                _mediaSummaryGateway.GetSummarySet(outsourcedMediaRoots.Select(rootTreeNode => rootTreeNode.MediaSummary.Guid));

            var mediaSummaryRoots = _mediaSummaryContainerBuilder.BuildTypedTree(mediaSummarySet).ToList();

            // Null means relocation left at least one summary outsourced; the cache and preview
            // images are then left untouched.
            if (mediaSummarySet.Summaries.Any(mediaSummary => mediaSummary.IsOutsourced))
            {
                return null;
            }

            // The cache is invalidated with one single-guid call per relocated root.
            foreach (var el in outsourcedMediaRoots)
                _mediaManager.InvalidateCache(new[] { el.MediaSummary.Guid });

            // The lock is released by Dispose at the end of the using block, even if a preview
            // throws.
            using (_userInputController.LockWithProgress())
            {
                mediaSummaryRoots.ForEach(CreatePreviewImages);
            }

            var updatedContainers = mediaSummaryRoots
                .SelectMany(rootTreeNode => _mediaSummaryContainerBuilder.BuildContainer(rootTreeNode))
                .ToList();

            // Input order is kept. A container with no hash match among the rebuilt ones, such as
            // one that was never outsourced, is returned as it was. If hashes repeat, the first
            // match wins.
            return media.Select(oldContainer =>
                updatedContainers.FirstOrDefault(mediaSummaryContainer =>
                    mediaSummaryContainer.Info.Hash == oldContainer.Info.Hash) ?? oldContainer).ToList();
        }

        /// <summary>
        /// Loads the media model for the root's guid, loads its tree, and creates or refreshes the
        /// preview of the root and each descendant; a null root is skipped.
        /// </summary>
        private void CreatePreviewImages(IRootTreeNode<TypedMediaSummary> root)
        {
            if (root == null)
            {
                return;
            }

            var mediaModel = _mediaManager.GetMediaModel<IMediaBaseModel>(root.MediaSummary.Guid);

            foreach (var mediaBaseModel in _mediaManager.LoadTree(mediaModel).MeAndDescendants())
            {
                mediaBaseModel.CreateOrRefreshPreviewImage();
            }
        }
    }
}
