/*
 * Turns media into light desk frames and prepares the data those frames need. Incoming summary
 * containers first become tree nodes, and viewsets are expanded up front and carried in each
 * node's additional data. CreateFrames then builds frames for each viewset leaf and each plain
 * media node, and it writes the frame and any viewset constraint back into the node; a failure on
 * one item is reported and skipped. CopyFrames clones frames and resets their annotations, and
 * CreateMissingViewsetPreviewImage regenerates a dirty viewset preview on a background task.
 */
namespace Evvovik.MediaDisplay.Model
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using VelnoLin.Business.MediaManagement.Contracts.Annotations;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Business.Model.Contracts.Events;
    using VelnoLin.Business.Model.Contracts.Locking;
    using VelnoLin.Infrastructure.Core.Exceptions;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Extensions;
    using Evvovik.MediaDisplay.Resources.Properties;
    using Evvovik.Sidexis.Business.Common.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.LightDesk;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
    using Evvovik.Sidexis.Business.Common.MediaWorkspace;

    public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel, ILightDeskWorkspacePublicModel,
        IExportableMediaWorkspace, IPrintable
    {
        /// <summary>
        /// Creates a deep copy of all MediaFrames and assigns <see cref="IMediaFrameModel.Source"/> to null (to prevent it from getting exported)
        /// and annotations which came with the MediaFrame, e.g. when dragging a <see cref="ReportFrameModel"/> to the <see cref="LightDeskWorkspaceModel"/> (to prevent the <see cref="LightDeskWorkspaceModel"/> to contain all annotations of other <see cref="LightDeskWorkspaceModel"/>s). 
        /// </summary>
        /// <param name="framesToAdd">Items to copy.</param>
        /// <returns>A list of copied items.</returns>
        private IList<IMediaFrameModel> CopyFrames(ICollection<IMediaFrameModel> framesToAdd)
        {
            var copiedFrames = new List<IMediaFrameModel>(framesToAdd.Count);

            // Each frame is cloned through Clone.Object, so only the copies are changed and the
            // caller's frames keep their annotations.
            framesToAdd
                .Select(Clone.Object)
                .ForEach(frameCopy =>
                {
                    // Remove all annotations that were present when creating MediaFrame.
                    frameCopy.Annotations.Where(x => x.AnnotationDescriptor.Category != AnnotationCategory.SidexisImageString).ToList().ForEach(a => frameCopy.Annotations.Remove(a));

                    // Every annotation except those of the image string category has just been
                    // removed; the ToList snapshot lets Remove run without altering the sequence
                    // being enumerated. The factory's default annotations are then added back, so
                    // a copy holds only image string annotations plus what AddDefaultAnnotations
                    // adds.
                    MediaFrameFactory.AddDefaultAnnotations(frameCopy);

                    copiedFrames.Add(frameCopy);
                });

            return copiedFrames;
        }

        /// <summary>
        /// Builds one frame per model and publishes progress as it goes. A model for which the
        /// factory throws OwsBaseException gets no frame, so the result can be shorter than models
        /// and callers match frames back by Guid. Any other exception type leaves the loop and the
        /// method. The using block disposes the progress sequence on both paths.
        /// </summary>
        private List<IMediaFrameModel> CreateFrames(ICollection<IMediaBaseModel> models)
        {
            using (var progressSequence = this.ProgressSequenceFactory())
            {
                var i = 0;
                var mediaFrameModels = new List<IMediaFrameModel>();

                progressSequence.PublishStart(Resources.ProgressLoadingMedia, 0, 0, models.Count);

                foreach (var mediaModel in models)
                {
                    try
                    {
                        // i is pre-incremented, so the text and the progress value are 1-based.
                        // With 3 models the last step reads "... 3 / 3 : name", and the model's
                        // Guid is shown when Name is null.
                        progressSequence.LongDescription = $"{Resources.ProgressLoadingMedia} {++i} / {models.Count} : " +
                                                           $"{mediaModel.Name ?? mediaModel.Guid.ToString()}";
                        progressSequence.PublishProgress(i);

                        mediaFrameModels.Add(MediaFrameFactory.CreateFrame(mediaModel));
                    }
                    catch (OwsBaseException exception)
                    {
                        // The error is logged and shown to the user as a confirm message, then the
                        // loop goes on with the next model.
                        Logger.Error($"Couldn't construct media frame for media with Guid={mediaModel.Guid}.", exception);

                        EventAggregator.GetEvent<ConfirmMessageEvent>().Publish(
                            new ConfirmMessage(
                                string.Format(CultureInfo.InvariantCulture, Resources.ErrDisplayingMedia,
                                    mediaModel.Name,
                                    mediaModel.MediaDescriptor?.Category,
                                    exception.Message)));
                    }
                }

                return mediaFrameModels;
            }
        }

        /// <summary>
        /// Builds frames for tree nodes and writes each result back into its node: Frame always,
        /// and Constraint as well for viewset leaves. Nodes whose data carries an expanded viewset
        /// are handled as viewsets, and all others as single media. The expanded viewsets found are
        /// handed back through the out parameter.
        /// </summary>
        private List<IMediaFrameModel> CreateFrames(ICollection<TreeNode<LightDeskMediaData>> treeNodes, out IList<ExpandedViewset> expandedViewsets)
        {
            expandedViewsets = new List<ExpandedViewset>();

            var mediaFrameModels = new List<IMediaFrameModel>();

            var viewsetNodes = treeNodes
                .Where(x => x.Data.AdditionalData.ContainsKey(LightDeskWorkspaceModelSupporter.KeyAdditionalDataExpandedViewset))
                .ToList();

            var mediaNodes = treeNodes
                .Where(x => !x.Data.AdditionalData.ContainsKey(LightDeskWorkspaceModelSupporter.KeyAdditionalDataExpandedViewset))
                .ToList();

            foreach (var viewsetNode in viewsetNodes)
            {
                // Only leaves that have no frame yet are built, so a leaf that already has one
                // keeps it and is not added to the result again.
                var leaves = viewsetNode.GetLeaves().Where(x => x.Data.Frame == null).ToList();

                var allFrames = CreateFrames(leaves.Select(x => x.Data.Model).ToList());

                var expandedViewset = (ExpandedViewset)viewsetNode.Data.AdditionalData[LightDeskWorkspaceModelSupporter.KeyAdditionalDataExpandedViewset];

                expandedViewsets.Add(expandedViewset);

                // The join keeps only constraints whose ItemGuid equals the MediaRoot Guid of a
                // frame that was actually built, so media that failed to load get no constraint.
                var viewsetConstraints = allFrames
                    .Join(expandedViewset.MediaConstraints, x => x.MediaRoot.Guid, x => x.Value.ItemGuid, (x, y) => y.Value)
                    .ToList();

                foreach (var leaf in leaves)
                {
                    // SingleOrDefault leaves Frame null when the model failed to build. It would
                    // throw if two built frames shared the model's Guid.
                    leaf.Data.Frame = allFrames.SingleOrDefault(x => leaf.Data.Model.Guid == x.MediaRoot.Guid);
                    leaf.Data.Constraint = viewsetConstraints.SingleOrDefault(x => leaf.Data.Model.Guid == x.ItemGuid);

                    if (leaf.Data.Frame != null)
                    {
                        mediaFrameModels.Add(leaf.Data.Frame);
                    }
                }
                leaves.RemoveAll(x => x.Data.Frame != null);

                // The expanded viewset is replaced by its plain Viewset under a different key.
                // After this the node no longer passes the viewset filter at the top of this
                // method.
                viewsetNode.Data.AdditionalData[LightDeskWorkspaceModelSupporter.KeyAdditionalDataViewset] = expandedViewset.Viewset;
                viewsetNode.Data.AdditionalData.Remove(LightDeskWorkspaceModelSupporter.KeyAdditionalDataExpandedViewset);
                _filterProgressManager.Initialize(mediaNodes.Count);
            }

            foreach (var treeNode in mediaNodes)
            {
                // Each plain media node goes through its own CreateFrames call, so each gets a
                // separate progress sequence with a count of 1. A failure leaves only that node's
                // Frame null.
                var allFrames = CreateFrames(new List<IMediaBaseModel>() { treeNode.Data.Model });
                treeNode.Data.Frame = allFrames.SingleOrDefault(x => treeNode.Data.Model.Guid == x.MediaRoot.Guid);

                if (treeNode.Data.Frame != null)
                {
                    mediaFrameModels.Add(treeNode.Data.Frame);
                }
            }

            mediaNodes.RemoveAll(x => x.Data.Frame != null);

            return mediaFrameModels;
        }

        /// <summary>
        /// Makes one new tree node per container and maps it to that container. A viewset container
        /// with Info is kept only if TryExpandViewset returns an expanded viewset, which is stored
        /// in the node's additional data for CreateFrames. A viewset that cannot be expanded is
        /// dropped. Every other container, including a viewset whose Info is null, becomes a plain
        /// node.
        /// </summary>
        private IDictionary<TreeNode<LightDeskMediaData>, IMediaSummaryContainer> CreateInitialTreeNodesOnAdd(IEnumerable<IMediaSummaryContainer> mediaSummaryContainers)
        {
            var treeNodes = new Dictionary<TreeNode<LightDeskMediaData>, IMediaSummaryContainer>();

            foreach (var mediaSummaryContainer in mediaSummaryContainers)
            {
                var treeNode = new TreeNode<LightDeskMediaData>()
                {
                    Data = new LightDeskMediaData(),
                };

                if (mediaSummaryContainer is IViewsetContainer viewsetContainer && viewsetContainer.Info != null)
                {
                    var expandedViewset = TryExpandViewset(viewsetContainer.Info.Guid);

                    if (expandedViewset != null)
                    {
                        treeNode.Data.AdditionalData[LightDeskWorkspaceModelSupporter.KeyAdditionalDataExpandedViewset] = expandedViewset;
                        treeNodes.Add(treeNode, mediaSummaryContainer);
                    }
                }
                else
                {
                    treeNodes.Add(treeNode, mediaSummaryContainer);
                }
            }
            return treeNodes;
        }

        /// <summary>
        /// Regenerates the preview of the viewset that the first frame belongs to, but only when
        /// that viewset's scan model is marked dirty. An empty list, a missing scan model or a
        /// clean preview leads to no work.
        /// </summary>
        private void CreateMissingViewsetPreviewImage(IList<IMediaFrameModel> viewsetFrames)
        {
            if (viewsetFrames.IsNotNullOrEmpty())
            {
                var frameCount = viewsetFrames.Count;

                var frame = viewsetFrames.First();
                var scanModel = TryGetViewsetScanModel(frame);

                if (scanModel != null && scanModel.IsPreviewDirty)
                {
                    // dont start preview generation when currently the viewset or on of its media is beeing locked (loading pixeldata...)
                    if (!Locker.GetHeldLocks(new List<Guid>() { scanModel.Guid }).Any(x => x.WriteLock))
                    {
                        // Generation is skipped while any held lock on the scan model is a write
                        // lock. The task is created unstarted, so both continuations are attached
                        // before it runs.
                        var createPreviewTask = new Task(() =>
                        {
                            Logger.Info($"Start createing viewset preview for viewset with guid: {scanModel.Guid}...");


                            // If the content is not a 2D image proxy, the task ends without doing
                            // anything, yet the first continuation still clears the dirty flag.
                            var content = frame.MediaFrameContent;
                            if (content is IMediaFrameContentProxy<IImage2D, IImage2DLayer> frameContentProxy)
                            {
                                // The image is scaled to 6 percent of its size, so 2000 by 1500
                                // pixels becomes about 120 by 90, and its empty pixels are cropped
                                // afterwards.
                                var image = frameContentProxy.Content;

                                if (image != null)
                                {
                                    // create preview by scaling the image to the preview size
                                    var previewImage = ImageScaleHelper.ScaleRelative(image, 0.06f) as IImage2D;

                                    if (previewImage == null)
                                        throw new Exception($"could not create preview of viewset with guid: {scanModel.Guid}.");

                                    previewImage.CropEmptyPixels();

                                    // save preview
                                    // dont use change logger because internal change
                                    scanModel.Preview = previewImage;

                                    // No image dependent transformation for the background information of the viewset preview media
                                    var backgroundInformationMedia = TryGetBackgroundInformationMedia(scanModel);
                                    backgroundInformationMedia.Transformations.Clear();

                                    // The Preview change is logged in its own local group, which
                                    // is opened and closed right here.
                                    ChangeLogger.BeginLocalGroup(string.Empty);
        
                                    ChangeLogger.LogPropertyChanged(scanModel, this, nameof(scanModel.Preview));
        
                                    ChangeLogger.EndCurrentGroup();

                                    Logger.Info($"Finished createing viewset preview for viewset with guid: {scanModel.Guid}...");
                                }
                                else
                                    throw new Exception("could not create scaled preview image of the viewset because the first frame of the viewset has no image.");
                            }

                        });
                        // This continuation has no options, so it runs after success, fault or
                        // cancellation alike. The dirty flag is cleared even when creation failed,
                        // so a later call here will not try again.
                        createPreviewTask.ContinueWith(x => { MediaLinkService.SetIsPreviewDirty(scanModel, false); });
                        // Runs only when the task faulted and logs the task's aggregate exception
                        // with the viewset's Guid.
                        createPreviewTask.ContinueWith(x =>
                        {
                            Logger.Error($"Couldnt create viewset preview for viewset with guid: {scanModel.Guid}.", x.Exception);
                        }, TaskContinuationOptions.OnlyOnFaulted);

                        createPreviewTask.Start();
                    }
                }
            }
        }
    }
}
