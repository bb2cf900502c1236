/*
 * Private helpers that the rest of the light desk workspace model calls. They build a configured
 * clone of the workspace, pick what to remove for a tree leaf, announce viewsets about to be
 * removed, compare lock owners with this workspace's locker, and shrink frame sizes to the shared
 * minimum while keeping their shape. They also log preview task failures and raise property
 * notifications. The helpers keep no state of their own; they read shared members such as Locker,
 * MediaFramesInternal, Logger and EventAggregator, so their results depend on those values at call
 * time.
 */
namespace Evvovik.MediaDisplay.Model
{
    using VelnoLin.Business.MediaManagement.Contracts.Events;
    using VelnoLin.Business.MediaManagement.Contracts.Export;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
    using VelnoLin.Business.MediaManagement.Contracts.Viewset;
    using VelnoLin.Business.Model.Contracts.Locking;
    using VelnoLin.Data.Dto.Viewsets;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Extensions.Progress.Contracts;
    using VelnoLin.Tools.Types;
    using Evvovik.MediaDisplay.Resources.Properties;
    using Evvovik.Sidexis.Business.Common;
    using Evvovik.Sidexis.Business.Common.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.LightDesk;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
    using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
    using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
    using Evvovik.Sidexis.Business.Common.MediaWorkspace;

    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;

    using ViewsetReadyToBeRemovedEvent = VelnoLin.Business.MediaManagement.Contracts.Events.MediaFrameEvents.ViewsetReadyToBeRemovedEvent;
    using ViewsetReadyToBeRemovedEventArgs = VelnoLin.Business.MediaManagement.Contracts.Events.MediaFrameEvents.ViewsetReadyToBeRemovedEventArgs;
    using VelnoLin.Services.ReadWriteLockService.Contracts;

    public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
    {
        private object CloneWorkspace(object data)
        {
            // The clone gets the same examination dependency and configuration objects as this
            // workspace. Its handler is attached to its own viewset broker, so it reacts to
            // changes of its own viewset rather than this one's.
            var workspace = LightDeskWorkspaceFactory();
            workspace.ExaminationDependency = ExaminationDependency;
            workspace.LightDeskConfiguration = LightDeskConfiguration;
            workspace.Viewset.ViewsetChangedBroker.Changed += workspace.HandleViewsetChanged;

            // The external dependency is cloned with the new workspace passed in. Without a
            // prototype dependency, the clone's instance dependency is left as the factory set it.
            var mediaWorkspacePrototypeExternalDependency = PrototypeExternalDependency;
            if (mediaWorkspacePrototypeExternalDependency != null)
            {
                workspace.InstanceExternalDependency = (IMediaWorkspaceInstanceExternalDependency)mediaWorkspacePrototypeExternalDependency.Clone(workspace);
            }

            return workspace;
        }

        private IIdentifyable GetItemToRemove(TreeNode<LightDeskMediaData> leaf)
        {
            // A frame leaf yields its frame only while that frame is still in MediaFramesInternal,
            // otherwise null, so a frame no longer held is not handed out for removal. A
            // placeholder leaf yields its placeholder.
            if (!leaf.Data.RepresentsPlaceholder())
            {
                return MediaFramesInternal.Contains(leaf.Data.Frame) ? leaf.Data.Frame : null;
            }

            return leaf.Data.Placeholder;
        }

        private void NotifyViewsetReadyToBeRemoved(TreeNode<LightDeskMediaData> treeNode)
        {
            // Nodes that are not viewsets publish nothing; subscribers receive only the viewset
            // model's Guid.
            if (treeNode.Data.RepresentsViewset())
            {
                var viewsetGuid = treeNode.Data.Model.Guid;

                EventAggregator.GetEvent<ViewsetReadyToBeRemovedEvent>().Publish(new ViewsetReadyToBeRemovedEventArgs(viewsetGuid));
            }
        }

        /// <summary>
        /// This is true when the lock owner differs from this locker's name, the opposite test
        /// to IsOwnedByLocker.
        /// </summary>
        private bool IsLockedByOtherWorkspace(ILockInfo lockHandle)
        {
            return lockHandle.Owner != Locker.Name;
        }

        private void OnExportableWorkspaceViewsChanged()
        {
            // Tells listeners to re-read ExportableImageViewInfo after the exportable views
            // change.
            RaisePropertyChanged(nameof(ExportableImageViewInfo));
        }

        private IMediaFrameModel MakeSafeCopy(IMediaFrameModel frame)
        {
            return MediaFrameFactory.Copy(frame);
        }

        private bool IsOwnedByLocker(ILockInfo lockHandle)
        {
            return lockHandle.Owner == Locker.Name;
        }

        private void LogPreviewTaskExceptions(Task task)
        {
            // The header line is logged even when the task is null or carries no exception.
            Logger.Error("Exceptions in Viewset Preview Rendering Task!");

            if (task?.Exception == null)
            {
                return;
            }

            // Flatten unwraps nested AggregateExceptions, so each underlying failure's message is
            // logged on its own line; stack traces are not logged.
            foreach (var exception in task.Exception.Flatten().InnerExceptions)
            {
                Logger.Error(exception.Message);
            }
        }

        private void AdjustFrameSizes(IMediaFrameModel frame)
        {
            // Non-positive sizes are replaced with the minimums before the ratio is taken, so a
            // zero or negative height from the layout never reaches the division below.
            if (frame.Width <= 0)
            {
                Logger.Error($"Replacing incorrect frame size from light desk auto layout for frame {frame}");
                frame.Width = Evvovik.Sidexis.Business.Common.Contracts.SharedProperties.MinMediaFrameWidth;
            }

            if (frame.Height <= 0)
            {
                Logger.Error($"Replacing incorrect frame size from light desk auto layout for frame {frame}");
                frame.Height = Evvovik.Sidexis.Business.Common.Contracts.SharedProperties.MinMediaFrameHeight;
            }

            Logger.Info($"Adjusting frame size to minimum {frame}");

            // Width over height, e.g. a 300 by 150 frame gives 2.
            double frameAspectRatio = frame.Width / frame.Height;

            // The shorter side is pinned to its minimum and the other side is derived from the
            // ratio. For 300 by 150, the else branch sets Height to MinMediaFrameHeight and Width
            // to twice that. For 100 by 400 (ratio 0.25), Width becomes MinMediaFrameWidth and
            // Height four times that. Square frames take the else branch.
            if (frame.Height > frame.Width)
            {
                frame.Width = Evvovik.Sidexis.Business.Common.Contracts.SharedProperties.MinMediaFrameWidth;
                frame.Height = frame.Width / frameAspectRatio;
            }
            else
            {
                frame.Height = Evvovik.Sidexis.Business.Common.Contracts.SharedProperties.MinMediaFrameHeight;
                frame.Width = frame.Height * frameAspectRatio;
            }
        }

        private IMediaBaseModel GetMediaModel(KeyValuePair<int, IMediaSummaryContainer> summary)
        {
            // The dictionary key is not used; the model is looked up solely by the Guid in the
            // summary's info.
            return MediaManager.GetMediaModel<IMediaBaseModel>(summary.Value.Info.Guid);
        }

        private bool ContainsOnlyPlaceholders(TreeNode<LightDeskMediaData> treeNode)
        {
            // The && short-circuits, so non-viewset nodes return false without calling
            // DoesViewsetContainOnlyPlaceHolders.
            return treeNode.Data.RepresentsViewset() && DoesViewsetContainOnlyPlaceHolders(treeNode);
        }

        private void InvokeMaximizedFrameChanged()
        {
            RaisePropertyChanged(nameof(MaximizedFrame));
        }

        /// <summary>
        /// Raises the same MaximizedFrame notification as InvokeMaximizedFrameChanged.
        /// </summary>
        private void RaiseMaximizedFrameChanged()
        {
            RaisePropertyChanged(nameof(MaximizedFrame));
        }
    }
}
