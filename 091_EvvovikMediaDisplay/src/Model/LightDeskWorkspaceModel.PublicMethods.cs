/*
 * Public operations of the light desk workspace model. It checks whether frames can be removed by
 * combining the base objections with the external dependency's objections and the overlay state.
 * Many members wrap a matching Core method in ExecuteWithProcessLock and cast the object it
 * returns. Other members step through viewset order positions, track a multi-selection, and
 * collect the objects to persist for the session. Closing has two steps: OnClosing detaches
 * handlers and unregisters the view, and OnClosed releases the external dependency, disposes the
 * frames and closes the view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.Contracts;
using VelnoLin.Shell.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.LightDesk;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;

namespace Evvovik.MediaDisplay.Model
{
    public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase,
        ILightDeskWorkspaceModel,
        IMediaWorkspaceModelInternal,
        IMediaWorkspaceModel,
        IMediaWorkspaceBase,
        INotifyPropertyChanged,
        IMixinHost,
        IDataTargetBase<IMediaSummaryContainer>,
        IIdentifyable,
        IClosable,
        IDataTarget<IMediaSummaryContainer>,
        ISessionPersistenceAware,
        IMediaWorkspacePrototype,
        IDynamicMediaWorkspaceBase,
        ISidexisMediaWorkspaceModel,
        IInteractionHost,
        IZoomableFrameHost,
        IPanableFrameHost,
        IScrollableFrameHost,
        IMaximizableFrameHost,
        IViewsetHost,
        ILightDeskWorkspacePublicModel,
        IViewFocusStateProvider,
        IExportableMediaWorkspace,
        IPrintable
    {

        public override IEnumerable<QueryObjection> CanRemoveQuery(IEnumerable<IMediaFrameModel> frames)
        {
            // The frames are materialized once, because both the base query and the external
            // dependency enumerate them.
            IList<IMediaFrameModel> framesList = frames as IList<IMediaFrameModel> ?? frames.ToList();
            IMediaWorkspaceInstanceExternalDependency externalDependency;
            bool isOverlayInUse;
            // The dependency and the overlay flag are read together under Lock, so the objections
            // reflect one consistent snapshot; the query itself is built after the lock is
            // released.
            lock (Lock)
            {
                externalDependency = ProtectedInstanceExternalDependency;
                isOverlayInUse = ProtectedIsOverlayInUse;
            }
            // The objections come in order: the base ones first, then the external dependency's
            // (none when it is null), then a rejection while the overlay takes user input.
            return base.CanRemoveQuery(framesList)
                .Concat(externalDependency == null ? QueryObjection.None : externalDependency.CanRemoveQuery(framesList))
                .Concat(isOverlayInUse
                    ? new QueryRejection("Overlay is currently in use for user input.").AsEnumerable()
                    : QueryObjection.None);
        }
        /// <summary>
        /// ExecuteWithProcessLock returns object, so the Core result is cast back to bool here and
        /// in the similar wrappers below.
        /// </summary>
        public bool CanSetViewFocus(ViewFocusState info) => (bool)this.ExecuteWithProcessLock(_ => CanSetViewFocusCore(info));
        public void ClearMultiSelection()
        {
            _multiSelectedFrames.Clear();
        }

        public virtual void DemaximizeFrame() => ExecuteWithProcessLock(_ => DemaximizeFrameCore());
        public bool DoesWorkspaceContainViewsetScan(Guid viewsetGuid) => (bool)ExecuteWithProcessLock(_ => DoesWorkspaceContainViewsetScanCore(viewsetGuid));
        public void ElementEdited() => ExecuteWithProcessLock(_ => ElementEditedCore());
        public IMediaWorkspaceModelInternal GetInstance() => (IMediaWorkspaceModelInternal)ExecuteWithProcessLock(_ => GetInstanceCore());
        /// <summary>
        /// Leaves whose frame is not IIdentifyable are filtered out rather than returned as null.
        /// </summary>
        public IList<IIdentifyable> GetItems() => RepresentationTree.GetLeaves().Select(leaf => leaf.Data.Frame as IIdentifyable).Where(data => data != null).ToList();
        /// <summary>
        /// Finds the next order position in the list, wrapping around at both ends. With positions
        /// [3,5,8], going up from 8 gives index 3, which wraps to 3; going down from 3 gives index
        /// -1, which wraps to 8. A current position not in the list gives IndexOf -1, so going up
        /// yields the first entry and going down the last.
        /// </summary>
        public IMediaFrameModel GetNextViewsetFrameByOrderPosition(int currentOrderPosition, IList<int> viewsetOrderPositions, bool increasing, out int nextOrderPosition)
        {
            if (currentOrderPosition > 0)
            {
                int currentIndex = viewsetOrderPositions.IndexOf(currentOrderPosition);
                int nextOrderPositionTemp;
                if (increasing)
                {
                    currentIndex++;
                    if (currentIndex >= viewsetOrderPositions.Count)
                    {
                        nextOrderPositionTemp = viewsetOrderPositions[0];
                    }
                    else
                    {
                        nextOrderPositionTemp = viewsetOrderPositions[currentIndex];
                    }
                }
                else
                {
                    currentIndex--;
                    if (currentIndex < 0)
                    {
                        nextOrderPositionTemp = viewsetOrderPositions[viewsetOrderPositions.Count - 1];
                    }
                    else
                    {
                        nextOrderPositionTemp = viewsetOrderPositions[currentIndex];
                    }
                }

                nextOrderPosition = nextOrderPositionTemp;
                // nextOrderPosition is set even when no frame exists for that position and null is
                // returned.
                return GetFrameForOrderPosition(nextOrderPositionTemp)?.Data?.Frame;
            }
            // A current position of zero or less means no navigation: the out value is 0 and no
            // frame is returned.
            nextOrderPosition = 0;
            return null;
        }
        public override IEnumerable<ISessionPersistenceAware> GetPersistenceObjects()
        {
            // Each placeholder and layout constraint is copied into a list and appended after the
            // base persistence objects.
            return base.GetPersistenceObjects()
                .Concat(Placeholders.Aggregate(new List<ISessionPersistenceAware>(),
                    (l, p) =>
                    {
                        l.Add(p);
                        return l;
                    }))
                .Concat(LayoutConstraints.Aggregate(new List<ISessionPersistenceAware>(),
                    (l, c) =>
                    {
                        l.Add(c);
                        return l;
                    }));

        }
        public ViewFocusState GetViewFocus() => (ViewFocusState)this.ExecuteWithProcessLock(_ => GetViewFocusCore());
        public bool IsEnoughMemoryAvailableToPrintMedia()
        {
            // The memory check covers the media models of all frames in the workspace.
            return IsEnoughMemoryAvailableToOpenMedia(MediaFrames.Select(d => d.GetMediaModel()));
        }
        public bool IsFrameInViewsetMode(IMediaFrameModel frameModel) =>
            (bool)ExecuteWithProcessLock(_ =>
            {
                // The frame is matched by reference against the tree's leaves; a frame that is not
                // a leaf is not in viewset mode.
                var node = RepresentationTree.GetLeaves().FirstOrDefault(leaf => leaf.Data.Frame == frameModel);
                if (node == null) return false;

                var parent = node.Parent;
                var nodeData = parent == null ? null : parent.Data;

                // Viewset mode is stored on the parent node's data, not on the leaf itself, so a
                // leaf without parent data counts as not in viewset mode.
                return nodeData != null && ((LightDeskMediaData)node.Parent.Data).InViewsetMode;
            });
        public bool IsViewsetOpened(IScanModel scanModel) => (bool)ExecuteWithProcessLock(_ => IsViewsetOpenedCore(scanModel));
        public virtual void MaximizeFrame(IMediaFrameModel frame) => ExecuteWithProcessLock(_ => MaximizeFrameCore(frame));
        public void MergeRasterImageIntoViewset(IMediaFrameModel rasterImage, ViewsetChangedPayload viewsetUpdateInformation)
        {
            // The raster image is removed first, then the viewset change is signalled. Only after
            // the signal are the removed frames handled through
            // HandleFramesRemovedAndReleaseLocks.
            var framesToRemove = new List<IMediaFrameModel> { rasterImage };
            RemoveLocked(framesToRemove);
            ViewsetChangedBroker.Signal(viewsetUpdateInformation);

            HandleFramesRemovedAndReleaseLocks(framesToRemove);
        }
        public void MultiSelectedFramesAdd(IMediaFrameModel model)
        {
            // Null models are ignored, and removal below ignores them the same way.
            if (model != null)
            {
                _multiSelectedFrames.Add(model);
            }
        }
        public IReadOnlyCollection<IMediaFrameModel> MultiSelectedFramesGet()
        {
            // A copy is returned, so callers cannot change the internal selection and later
            // changes do not show in the result.
            var ret = new List<IMediaFrameModel>();
            ret.AddRange(_multiSelectedFrames);
            return ret;
        }
        public void MultiSelectedFramesRemove(IMediaFrameModel model)
        {
            if (model != null)
            {
                _multiSelectedFrames.Remove(model);
            }
        }
        public override void OnClosed()
        {
            // The external dependency is closed and dropped before the frames are disposed.
            // base.OnClosed runs only after every frame has been disposed, and the view model is
            // closed last.
            InstanceExternalDependency?.OnClosed();
            InstanceExternalDependency = null;

            CurrentPlaceholder = null;

            // Every node in the representation tree is visited, but only frames that implement
            // IDisposable are disposed.
            RepresentationTree.Traverse(node =>
            {
                var frame = node.Data.Frame;
                if (frame is IDisposable disposableFrame)
                {
                    disposableFrame.Dispose();
                }
            });

            base.OnClosed();

            _lightDeskViewModel?.OnClosed();
            _lightDeskViewModel = null;
        }
        public override void OnClosing()
        {
            // IsClosing is set before anything else is detached.
            IsClosing = true;

            ViewsetChangedBroker.Changed -= HandleViewsetChanged;
            VelnoLin.Business.MediaManagement.MediaFilter.ShowDeletedDataChanged -= MediaFilter_ShowDeletedDataChanged;

            LayoutableView lightDeskWorkspaceView;
            // The view is taken and its field cleared under ProcessLock, so only this call
            // unregisters it. The unregistering itself happens outside the lock, using the local
            // copy.
            lock (ProcessLock)
            {
                lightDeskWorkspaceView = LightDeskWorkspaceView;
                LightDeskWorkspaceView = null;

                if (IsLayoutTableViewInRegistration)
                {
                    IsLayoutTableViewInRegistration = false;
                }
            }
            // Commands and the layout registration are removed only when a view was actually set.
            if (lightDeskWorkspaceView != null)
            {
                UnregisterCommonCommands(lightDeskWorkspaceView);
                LayoutManager.TryUnregisterView(lightDeskWorkspaceView);
            }
            _maximizedFramesRestoreInfos.Clear();

            // The closing notifications follow the same order as in OnClosed: external dependency,
            // base class, then view model.
            InstanceExternalDependency?.OnClosing();
            base.OnClosing();
            _lightDeskViewModel?.OnClosing();
        }
        public void OnLightDeskViewLoaded()
        {
            // Setting _viewsetPreviewReadyToRenderEvent marks the view as loaded for anything
            // waiting on that event before it renders viewset previews.
            _viewsetPreviewReadyToRenderEvent.Set();
        }
    }
}
