/*
 * Rebuilds the light desk's representation tree from restored frames, placeholders and layout
 * constraints, and adds or maximizes media frames. On restore, a viewset is taken from the passed
 * workspace data or derived from the constraints, wrapped in a container node, and node creation
 * is handed to LightDeskWorkspaceModelSupporter. LayoutConstraints is then rebuilt from the
 * finished tree. Adding un-maximizes any frame, adds placeholders and then frames under one
 * progress sequence, and makes the last added frame current. Maximizing stores restore info per
 * frame and tracks rotation changes of raster frames.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Progress;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using Res = Evvovik.Sidexis.Common.Resources.Properties.Resources;
using MediaDisplayResources = Evvovik.MediaDisplay.Resources.Properties.Resources;
using System.Linq.Expressions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;

namespace Evvovik.MediaDisplay.Model;

public partial class LightDeskWorkspaceModel : ILightDeskWorkspaceModel
    {
        /// <summary>
        /// Works on copies of MediaFrames, Placeholders and LayoutConstraints, so the live
        /// constraint list is replaced only at the end. Every path returns null.
        /// </summary>
        private object CreateRepresentationTreeOnSessionRestore(object workspaceDataObject)
        {
            // A tree that already has children is left as it is.
            if (RepresentationTree.Children.Count != 0)
            {
                return null;
            }

            var frames = new List<IMediaFrameModel>(MediaFrames);
            var placeholders = new List<IPlaceholderModel>(Placeholders);
            var constraints = new List<LayoutConstraint>(LayoutConstraints);

            if (!frames.Any() && !placeholders.Any())
            {
                return null;
            }

            // The workspace data must be a ViewsetWorkspaceHelperDto or null; any other type makes
            // this cast throw InvalidCastException.
            var localViewsetInfo = (ViewsetWorkspaceHelperDto)workspaceDataObject;
            Guid viewsetGuid = Guid.Empty;
            if (localViewsetInfo != null)
            {
                viewsetGuid = localViewsetInfo.ViewsetGuid;
            }
            else if (constraints.Any())
            {
                // Without workspace data, viewset info is derived from the restored constraints.
                // If that yields null, viewsetGuid stays empty and no viewset is loaded.
                localViewsetInfo = TryCreateViewsetWorkspaceHelperForOutdatedSessions(frames, placeholders, constraints);
                viewsetGuid = localViewsetInfo != null ? localViewsetInfo.ViewsetGuid : Guid.Empty;
            }

            TreeNode<LightDeskMediaData> viewsetContainer = null;
            IDictionary<int, LayoutConstraint> mediaConstraints = null;
            ViewsetDto viewset = null;

            bool viewsetExists = viewsetGuid != Guid.Empty;
            if (viewsetExists)
            {
                ExpandedViewset expandedViewset = TryExpandViewset(viewsetGuid);

                // A viewset that cannot be expanded is dropped together with all restored
                // placeholders, and restore goes on with plain frames only.
                if (expandedViewset == null)
                {
                    Logger.Error("The viewset data to be loaded is invalid. It might have been deleted since last usage. Remove viewset from light desk workspace.");
                    ViewsetInfo = null;
                    viewsetExists = false;
                    placeholders.Clear();
                }
                else
                {
                    viewset = (ViewsetDto)expandedViewset;

                    // Media and placeholder constraints are merged into one lookup. A key present
                    // in both makes ToDictionary throw.
                    mediaConstraints = expandedViewset.MediaConstraints.Concat(expandedViewset.PlaceholderConstraints)
                        .ToDictionary(x => x.Key, x => x.Value);

                    viewsetContainer = new TreeNode<LightDeskMediaData> { Data = new LightDeskMediaData { Model = expandedViewset.ViewsetModel } };
                    // A restored constraint whose FrameGuid matches the viewset model's Guid is
                    // reused. Otherwise a new one is built from the model's axis and the viewset
                    // orientation.
                    viewsetContainer.Data.Constraint = constraints.FirstOrDefault(lc => lc.FrameGuid == viewsetContainer.Data.Model.Guid);
                    if (viewsetContainer.Data.Constraint == null)
                    {
                        viewsetContainer.Data.Constraint = new LayoutConstraint(viewsetContainer.Data.Model.Axis, viewset.Orientation);
                        constraints.Add(viewsetContainer.Data.Constraint);
                    }

                    viewsetContainer.Data.AdditionalData[ViewsetExtensions.ViewsetGuidPropertyKey] = true;
                    // The container's constraint is taken out of the list passed to the supporter.
                    // It stays on the node, so the traversal below collects it again.
                    constraints.Remove(viewsetContainer.Data.Constraint);
                }
            }

            var presentationData = new SessionRestoreTreeNodeData(frames, placeholders, constraints, mediaConstraints, viewsetContainer, viewset, 
                localViewsetInfo?.FrameGuids);
            // Frame nodes are created first, starting from a list that holds the viewset container
            // when one exists. Placeholder nodes are then created from that result.
            IEnumerable<TreeNode<LightDeskMediaData>> newPresentationNodes = LightDeskWorkspaceModelSupporter.CreateTreeNodesForPlaceholdersOnSessionRestore(
                presentationData,
                LightDeskWorkspaceModelSupporter.CreateTreeNodesForFramesOnSessionRestore(presentationData, viewsetExists ? new List<TreeNode<LightDeskMediaData>> { viewsetContainer } : new List<TreeNode<LightDeskMediaData>>()));

            foreach (TreeNode<LightDeskMediaData> node in newPresentationNodes)
            {
                RepresentationTree.Add(node);
            }

            // Constraints are collected from the finished tree, so LayoutConstraints ends up with
            // exactly the constraints attached to nodes. Any not attached are dropped.
            constraints.Clear();
            RepresentationTree.Traverse(node =>
            {
                if (node.Data?.Constraint != null)
                {
                    constraints.Add(node.Data.Constraint);
                }
            });

            LayoutConstraints.Clear();
            LayoutConstraints.AddRange(constraints);

            // A layout request is raised only for a loaded viewset with automatic layout enabled.
            if (viewsetExists && AutoRequestLayout)
            {
                PerformHandleViewsetChanged(new ViewsetChangedPayload(false, viewsetGuid, TryGetOrderPositionOfCurrentElement(), false, false));
            }

            return null;
        }

        private void DetachMaximizedFrameListeners()
        {
            MaximizedFrameChangeListener.DetachAll();
        }

        private IList<IMediaFrameModel> DoAdd(LightDeskWorkspaceModelAddMediaData addMediaData)
        {
            // Clearing the maximized frame first lets the new frames be placed in the normal
            // layout. ApplyAutoLayout is OR-ed, so a caller's true is never turned off.
            Logger.DebugFormat($"DoAdd called with {addMediaData.Frames.Count} frames and {addMediaData.Placeholders.Count} placeholders.");

            PerformMaximizeFrame(null);
            addMediaData.ApplyAutoLayout |= AutoRequestLayout;
            addMediaData.VisibleSize = VisibleSize;
            IList<IMediaFrameModel> addedFrames = DoPublishedAdd(addMediaData);

            // When nothing was added, the current frame and placeholder keep their values.
            // Otherwise the last added frame becomes current and no placeholder is current.
            if (!addedFrames.Any())
            {
                return addedFrames;
            }

            CurrentPlaceholder = null;
            CurrentMediaFrame = addedFrames.Last();
            return addedFrames;
        }

        private bool DoesViewsetContainOnlyPlaceHolders(TreeNode<LightDeskMediaData> viewsetNode)
        {
            // Returns true when the node has no children or when none of its children is a
            // placeholder node. It returns false as soon as any child is a placeholder node.
            bool onlyPlaceHolder = true;
            if (viewsetNode.Children.Any())
            {
                onlyPlaceHolder = !viewsetNode.Children.Where(LightDeskWorkspaceModelSupporter.IsPlaceHolderTreeNode).Any();
            }

            return onlyPlaceHolder;
        }

        private void DoMaximizeFrame(IMediaFrameModel frame)
        {
            // The restore info is created before the frame's size, position and adapt mode are
            // overwritten below.
            MaximizedFrameInfo fri = new MaximizedFrameInfo(frame);
            RestoreMaximizedFrameInfo = fri;

            var rasterFrame = frame as IMediaFrameRasterImageModel;
            if (rasterFrame != null)
            {
                // While attached, each change of AccomodatedRotation on the raster frame is
                // written to the current restore info's LastEffectiveRotation.
                MaximizedFrameChangeListener.Attach(rasterFrame, item => item.AccomodatedRotation, () => RestoreMaximizedFrameInfo.LastEffectiveRotation = rasterFrame.AccomodatedRotation);
            }

            frame.Width = ProtectedVisibleSize.Width;
            frame.Height = ProtectedVisibleSize.Height;
            frame.X = 0;
            frame.Y = 0;
            frame.FrameAdaptMode = FrameAdaptMode.AdaptToViewport;
            ProtectedMaximizedFrame = frame;

            // Only the first restore info for a frame is kept. Maximizing the same frame again
            // leaves the stored entry unchanged.
            if (!_maximizedFramesRestoreInfos.ContainsKey(frame))
            {
                _maximizedFramesRestoreInfos.Add(frame, fri);
            }

            Action runAction = () =>
            {
                if (rasterFrame != null)
                {
                    RestoreMaximizedFrameInfo.LastEffectiveRotation = rasterFrame.AccomodatedRotation;
                }
            };

            // Records the raster frame's rotation once more on a thread-pool task. Nothing is
            // recorded for non-raster frames.
            Task.Factory.StartNew(runAction);
        }

        private IList<IMediaFrameModel> DoPublishedAdd(LightDeskWorkspaceModelAddMediaData addMediaData)
        {
            using (IProgressSequence progressContoller = ProgressSequenceFactory())
            {
                // The progress total is frames plus placeholders. The placeholder step returns its
                // count, which the frame step continues from. For example, with 2 placeholders and
                // 3 frames the total is 5 and the frames report 3, 4 and 5.
                progressContoller.PublishStart(Res.Progress_PreparingDisplay, 0, 0, addMediaData.Frames.Count + addMediaData.Placeholders.Count);

                var progressValue = DoPublishedAddForPlaceholders(progressContoller, addMediaData);
                return DoPublishedAddForFrames(progressContoller, addMediaData, progressValue);
            }
        }

        /// <summary>
        /// Each frame is prepared and added on its own. An OwsBaseException skips just that frame,
        /// while any other exception stops the loop.
        /// </summary>
        private IList<IMediaFrameModel> DoPublishedAddForFrames(IProgressSequence progress, LightDeskWorkspaceModelAddMediaData addMediaData, int count)
        {
            List<IMediaFrameModel> addedFrames = new List<IMediaFrameModel>();
            foreach (IMediaFrameModel newFrame in addMediaData.Frames)
            {
                try
                {
                    PrepareFrameOnAdd(newFrame, count, addMediaData);
                    MediaFramesInternal.Add(newFrame);

                    // A frame counts as added only if the collection holds it after Add.
                    if (MediaFramesInternal.Contains(newFrame))
                    {
                        addedFrames.Add(newFrame);
                    }
                }
                catch (OwsBaseException exc)
                {
                    Logger.Error($"Couldn't prepare frame for media root with ID={newFrame.MediaRoot.Guid}.", exc);
                    // Besides logging, the user gets a message naming the media, its category and
                    // the error text.
                    EventAggregator.GetEvent<ConfirmMessageEvent>()
                        .Publish(new ConfirmMessage(string.Format(MediaDisplayResources.ErrDisplayingMedia, newFrame.MediaRoot.Name, newFrame.MediaRoot.MediaDescriptor.Category,
                            exc.Message), null, false));
                }
                finally
                {
                    // Progress advances in finally, so failed frames still move the bar.
                    progress.PublishProgress(++count);
                }
            }
            return addedFrames;
        }
    }
