/*
 * Adapts a generic media workspace into a light desk whose frames live in a representation tree
 * and are arranged by a layout pass. A small layout state machine in UpdateLayoutState starts a
 * layout once one is requested and the visible area exceeds the layout buffers, and it tells the
 * instance dependency when a layout completes. Frame changes, replacements, interaction changes
 * and serialization keep the maximized frame consistent by demaximizing and re-maximizing around
 * the work. Adds go through the process lock into PerformAdd. Add, change, close and remove checks
 * combine the base result with the optional prototype and instance dependencies, which are read
 * under this.Lock in several places. Closing detaches and unregisters the view first, and OnClosed
 * then notifies and drops the instance dependency and unsubscribes from viewset changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using VelnoLin.Tools;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Progress;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.LightDesk;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using VelnoLin.Tools.Types;
using MediaSummaryContainerExtensions = VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.MediaSummaryContainerExtensions;
using Point = System.Windows.Point;
using VelnoLin.Tools.Extensions.Memory;
using System.Diagnostics.CodeAnalysis;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;

namespace Evvovik.Business.MediaDisplay
{
    public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
    {
        #region Properties

        /// <summary>
        /// Applies the transition to the current layout state and stores the result. Everything
        /// after the equality check runs only when the state actually changed, so a transition that
        /// returns its input is a no-op.
        /// </summary>
        protected void UpdateLayoutState(Func<LayoutState, LayoutState> transition)
        {
            var oldState = this.ProtectedLayoutState;
            var newState = transition(this.ProtectedLayoutState);
            this.ProtectedLayoutState = newState;

            // An unchanged state produces no log entry, no IsLayoutOngoing notification and no
            // follow-up action.
            if (newState == oldState)
            {
                return;
            }

            this.Logger.DebugFormat($"Changing layout state from {oldState} to {newState}");

            // Both in-progress states count as ongoing. The change notification is started as a
            // task, so this method does not wait for its handlers.
            this.IsLayoutOngoing = LayoutState.InProgress == newState || LayoutState.InProgressAndRequestedAgain == newState;
            Task.Factory.StartNew(this.NotifyLayoutOngoingChanged);

            // Entering Requested immediately tries to start the layout. That call re-enters this
            // method with its own transition, so a move to InProgress is logged and notified by
            // the nested call, and this call then returns at the Completed check.
            if (newState == LayoutState.Requested)
            {
                this.TryToFulfillPendingLayoutRequest();
            }

            if (newState != LayoutState.Completed)
            {
                return;
            }

            // Only the move into Completed informs the instance dependency, if there is one.
            this.ProtectedInstanceExternalDependency?.PostLayoutCompleted();
        }

        #endregion Properties

        #region Implementation of MediaSession.VelnoLin.Business.MediaManagement.Contracts.MediaSession.IMediaWorkspaceBase

        /// <summary>
        /// Forwards activation to the instance dependency when one is set.
        /// </summary>
        protected override void OnPostActivated()
        {
            this.ProtectedInstanceExternalDependency?.OnActivated();
        }

        /// <summary>
        /// A null payload is ignored. Otherwise the payload is handed to
        /// PerformHandleViewsetChanged on a new named thread, so the caller does not block on the
        /// update.
        /// </summary>
        protected virtual void HandleViewsetChanged(ViewsetChangedPayload payload)
        {
            if (payload == null)
            {
                return;
            }

            var thread = new Thread(this.PerformHandleViewsetChanged) { Name = DEFAULT_NAME_FOREGROUND_VIEWSET_UPDATE_THREAD };
            thread.Start(payload);
        }

        /// <summary>
        /// Decides inside the state transition whether a pending request can start, and records the
        /// decision in a captured flag, because the transition itself can only return a state.
        /// </summary>
        [SuppressMessage("ReSharper", "ConditionIsAlwaysTrueOrFalse")]
        protected virtual void TryToFulfillPendingLayoutRequest()
        {
            var performLayout = false;

            // buffer is relevant if the workspace has never been rendered before
            this.UpdateLayoutState(state =>
            {
                // Only a Requested state can start a layout. Returning the state unchanged makes
                // UpdateLayoutState do nothing.
                if (LayoutState.Requested != state)
                {
                    this.Logger.Debug($"Cannot execute layout. Either there is no pending layout request or another request is currently performed.");

                    return state;
                }

                // The visible size must exceed the buffer in both directions. If the X buffer were
                // 20, a width of 20 would keep the request pending in the Requested state, so a
                // later call can still fulfil it.
                if (DefaultAutoLayoutBufferXDirection >= this.ProtectedVisibleSize.Width || DefaultAutoLayoutBufferYDirection >= this.ProtectedVisibleSize.Height)
                {
                    this.Logger.Debug($"Cannot execute layout. The visible size of the light desk workspace is too small.");

                    return state;
                }

                this.Logger.Debug($"Trigger layout.");

                performLayout = true;

                // Moving to InProgress makes the enclosing UpdateLayoutState set IsLayoutOngoing
                // and send its notification before ApplyLayout runs.
                return LayoutState.InProgress;
            });

            if (!performLayout)
            {
                return;
            }

            // The layout area is the visible size minus the buffers. A 1000x800 view with buffers
            // of 20 and 10 would be laid out in 980x790, and the check above keeps both values
            // positive.
            this.Logger.Debug($"Perform pending layout request");

            // buffer only yields reduction if the last layout has not yet reached it's full visible width
            this.ApplyLayout(new Size((this.ProtectedVisibleSize.Width - DefaultAutoLayoutBufferXDirection), (this.ProtectedVisibleSize.Height - DefaultAutoLayoutBufferYDirection)));
        }

        /// <summary>
        /// While user input is locked, demaximizes a maximized target, swaps the frame type,
        /// refreshes media and maximizes the replacement frame. Auto layout requests are switched
        /// off for the duration and then restored.
        /// </summary>
        protected override void ChangeMediaFrameOverride(IMediaFrameModel frameToChange, MFType mediaFrameChangeType)
        {
            // Checked before anything else runs, because the first PerformMaximizeFrame call
            // changes which frame is maximized.
            var wasFrameToChangeTheMaximizedFrame = ReferenceEquals(frameToChange, this.ProtectedMaximizedFrame);

            using (this.UserInputController.LockWithProgress())
            {
                if (wasFrameToChangeTheMaximizedFrame)
                {
                    this.PerformMaximizeFrame();
                }

                // Using this flag prevents a re-layouting within the context of the current IMediaWorkspaceBase.ChangeMediaFrameOverride operation.
                var autoRequestLayout = this.ProtectedAutoRequestLayout;
                this.ProtectedAutoRequestLayout = false;

                var changedFrame = this.DoChangeMediaFrame(frameToChange, mediaFrameChangeType);

                // A null result means nothing was changed. In that case media is not updated and a
                // previously maximized frame stays demaximized.
                if (changedFrame != null)
                {
                    this.UpdateMedia();

                    if (wasFrameToChangeTheMaximizedFrame)
                    {
                        this.PerformMaximizeFrame(changedFrame);
                    }
                }

                // Restores the caller's auto-layout setting after the change.
                this.ProtectedAutoRequestLayout = autoRequestLayout;
            }
        }

        /// <summary>
        /// Base handling runs first. The maximized view then follows the new current frame, but
        /// only while some frame is maximized.
        /// </summary>
        protected override void CurrentMediaFrameChanged(IMediaFrameModel oldCurrentMediaFrameModel, IMediaFrameModel newCurrentMediaFrameModel)
        {
            base.CurrentMediaFrameChanged(oldCurrentMediaFrameModel, newCurrentMediaFrameModel);

            //if a frame is maximized, the CurrentMediaFrame must remain the frame shown - otherwise 
            // the WindowLevelPreset of the CT slices may change in the maximized frame
            if (this.ProtectedMaximizedFrame != null)
            {
                this.PerformMaximizeFrame(newCurrentMediaFrameModel);
            }
        }

        /// <summary>
        /// Replaces a frame in three places: in the representation tree under the process lock, at
        /// the same position in the frame list, and for planar slices in the display focus.
        /// </summary>
        protected override void DoReplaceFrame(IMediaFrameModel oldFrame, IMediaFrameModel newFrame)
        {
            // Sync view port size with the new frame (allows to maximize / demaximize etc.)
            this.ExecuteWithProcessLock(data =>
            {
                // Should only be a single referenced MediaFrameModel instance within the entire tree.
                // Nevertheless update all ones that are found.
                RepresentationTree.Traverse<IMediaFrameModel, IMediaFrameModel>(PerformFrameUpdate, newFrame, oldFrame);

                // The locked delegate has to return a value, and this caller does not use it.
                return null;

                // Uses oldFrame and newFrame from the enclosing method; the traversal's input and
                // output arguments are ignored.
                void PerformFrameUpdate(TreeNode<LightDeskMediaData> treeNode, IMediaFrameModel input, IMediaFrameModel output)
                {
                    // ReSharper disable once UseNullPropagation
                    if (treeNode.Data?.Frame != null && treeNode.Data.Frame == oldFrame)
                    {
                        treeNode.Data.Frame = newFrame;
                    }
                }
            });

            // MediaFrames will be lists that hats a matching size to the MediaSummaries. This chance reunites them semantically.
            // i.e. changing the frame type results in possible new list index order. But to reflect the correct semantic information
            // We more or less store their last list index order.
            using (this.MediaFramesInternal.BeginBulkChange())
            {
                // The index is read before removal so the new frame takes the old slot. For
                // example, [a, b, old, c] becomes [a, b, new, c].
                var index = this.MediaFramesInternal.IndexOf(oldFrame);
                this.MediaFramesInternal.Remove(oldFrame);
                this.MediaFramesInternal.Insert(index, newFrame);
            }

            // Display focus is carried over only when both the old and the new frame are planar
            // slices.
            if (oldFrame.GetMFType() is MFTypePlanarSlice && newFrame.GetMFType() is MFTypePlanarSlice)
            {
                newFrame.SetDisplayFocus(oldFrame.DisplayFocus);
            }
        }

        /// <summary>
        /// The workspace is persisted under this logical type name.
        /// </summary>
        protected override string GetLogicalTypeNameForPersistence()
        {
            return @"Lightdesk";
        }

        /// <summary>
        /// After base handling, a maximized frame that implements IInteractionHost receives the new
        /// interaction. Any other maximized frame, or none, is left alone.
        /// </summary>
        protected override void InteractionContextChanged(IInteraction oldInteraction, IInteraction newInteraction)
        {
            base.InteractionContextChanged(oldInteraction, newInteraction);

            (this.ProtectedMaximizedFrame as IInteractionHost)?.SetInteraction(newInteraction);
        }

        /// <summary>
        /// A layout request that is still pending when frames are restored is marked Completed,
        /// which also triggers PostLayoutCompleted. Any other state is kept.
        /// </summary>
        protected override void OnBeforeRestoringFrames(IReadOnlyCollection<FrameRestorationResult> infosList)
        {
            this.UpdateLayoutState(state => LayoutState.Requested == state ? LayoutState.Completed : state);
        }

        /// <summary>
        /// Base preparation runs before the workspace is demaximized for serialization.
        /// </summary>
        protected override void OnBeforeToDto()
        {
            base.OnBeforeToDto();

            // Demaximize, because a maximized state cannot be serialized (the frame can be
            // a slice corresponding to another media than the root referenced by the slice).
            this.PerformMaximizeFrame();
        }

        /// <summary>
        /// Restored frames need no extra handling in this workspace.
        /// </summary>
        protected override void OnRestoredFramesAdded(IReadOnlyCollection<IMediaFrameModel> validFrames)
        {
        }

        #endregion Implementation of MediaSession.VelnoLin.Business.MediaManagement.Contracts.MediaSession.IMediaWorkspaceBase

        #region Implementation of Business.MediaDisplay.Contracts.ILightDeskWorkspaceModel

        /// <inheritdoc />
        public virtual void Add(IEnumerable<IMediaSummaryContainer> media, Point anchor, bool centeredAnchor, out IEnumerable<IMediaFrameModel> frames)
        {
            // The auto-layout flag is read before the lock is entered and passed to PerformAdd as
            // the enforce-layout argument.
            var enforceLayout = this.AutoRequestLayout;

            // ExecuteWithProcessLock returns object, so the frames produced by PerformAdd are cast
            // back here.
            frames = (IEnumerable<IMediaFrameModel>)this.ExecuteWithProcessLock(data =>
            {

                return this.PerformAdd(media, anchor, centeredAnchor, enforceLayout);

            });
        }

        /// <inheritdoc />
        public virtual void DemaximizeFrame()
        {
            // Demaximizing is PerformMaximizeFrame without a frame, run under the process lock.
            this.ExecuteWithProcessLock(data =>
            {
                this.PerformMaximizeFrame();

                return null;
            });
        }

        /// <inheritdoc />
        public virtual void MaximizeFrame(IMediaFrameModel frame)
        {
            // Maximizes the given frame under the process lock.
            this.ExecuteWithProcessLock(data =>
            {
                this.PerformMaximizeFrame(frame);

                return null;
            });
        }

        #endregion Implementation of Business.MediaDisplay.Contracts.ILightDeskWorkspaceModel

        #region Implementation of MediaSession.VelnoLin.Business.MediaManagement.Contracts.MediaSession.IMediaWorkspaceBase

        /// <inheritdoc />
        public override void Add(IEnumerable<IMediaSummaryContainer> media)
        {
            // Delegates to the overload below and discards the created frames.
            this.Add(media, out var _);
        }

        /// <inheritdoc />
        public override void Add(IEnumerable<IMediaSummaryContainer> media, out IEnumerable<IMediaFrameModel> frames)
        {
            var currentFrame = this.CurrentMediaFrame;
            // New media is anchored at an offset from the current frame's position, for example X
            // + offset and Y + offset. With no current frame the anchor is default(Point), which
            // is (0,0). The anchor is never centered.
            this.Add(media, currentFrame == null ? default : new Point(currentFrame.X + DefaultPositioningOffsetXDirection, currentFrame.Y + DefaultPositioningOffsetYDirection), false, out frames);
        }

        /// <inheritdoc />
        public override void Add(AddFramesContext addFramesContext, out IEnumerable<IMediaFrameModel> frames)
        {
            // Adds from a prepared context under the process lock and casts the returned frames.
            frames = (IEnumerable<IMediaFrameModel>)this.ExecuteWithProcessLock(
                        (data =>
                            this.PerformAdd(addFramesContext)));
        }

        /// <summary>
        /// The input is materialized once so CanAdd and the projection enumerate the same items. An
        /// empty sequence means adding is not allowed. Otherwise each container's media model is
        /// looked up by Guid and its frame-creation cost tokens are flattened, which happens lazily
        /// when the result is enumerated.
        /// </summary>
        public override IEnumerable<MemCostToken> CalcAddMemCost(IEnumerable<IMediaSummaryContainer> media)
        {
            var mediaSummaryContainers = media as IList<IMediaSummaryContainer> ?? media.ToList();

            if (!this.CanAdd(mediaSummaryContainers))
            {
                return Enumerable.Empty<MemCostToken>();
            }

            return mediaSummaryContainers
                .Select(item => this.MediaManager.GetMediaModel<IMediaBaseModel>(item.Info.Guid))
                .SelectMany(item => this.MediaFrameFactory.CalcMemCostCreateFrame(item));
        }

        /// <inheritdoc />
        public override bool CanAdd(IEnumerable<IMediaSummaryContainer> mediaSummaryContainers)
        {
            // Snapshots both dependencies under this.Lock and counts the viewsets already in the
            // tree before judging the new media.
            IMediaWorkspacePrototypeExternalDependency mediaWorkspacePrototypeCapability;
            IMediaWorkspaceInstanceExternalDependency mediaWorkspaceInstanceCapability;

            lock (this.Lock)
            {
                mediaWorkspacePrototypeCapability = this.ProtectedPrototypeExternalDependency;
                mediaWorkspaceInstanceCapability = this.ProtectedInstanceExternalDependency;
            }

            // Key 0 holds a counter that the local function increments directly; passing the same
            // dictionary as input and output only satisfies the traversal signature.
            var countHelper = new Dictionary<int, int> { { 0, 0 } };
            RepresentationTree.Traverse(ProvideCountNumberOfVisibleViewsets, countHelper, countHelper);

            var list = mediaSummaryContainers as IList<IMediaSummaryContainer> ?? mediaSummaryContainers.ToList();
            var viewsetContainers = list.OfType<IViewsetContainer>().ToList();
            // The result requires that the factory can create a frame for every non-viewset
            // container and that each dependency present accepts them. Because && binds tighter
            // than ||, viewsets are accepted only when there are none, or when neither dependency
            // exists and existing plus new viewsets stay within MaximumNumberOfSupportedViewsets.
            // With a maximum of 4, three existing and two new viewsets would be rejected.
            var nonViewsetMediaContainers = list.Where(mediaItem => !viewsetContainers.Contains(mediaItem)).ToList();

            // at last new visible Sidexis viewsets is limited to "MaximumNumberOfSupportedViewsets"
            // no limits concerning other media and invisible viewsets
            return
                nonViewsetMediaContainers.All(mediaItem => this.MediaFrameFactory.CanCreateFrame(mediaItem)) &&
                (mediaWorkspacePrototypeCapability == null || mediaWorkspacePrototypeCapability.CanAdd(nonViewsetMediaContainers)) &&
                (mediaWorkspaceInstanceCapability == null || mediaWorkspaceInstanceCapability.CanAdd(nonViewsetMediaContainers)) &&
                (viewsetContainers.Count == 0 || mediaWorkspacePrototypeCapability == null && mediaWorkspaceInstanceCapability == null && viewsetContainers.Count + countHelper[0] <= MaximumNumberOfSupportedViewsets);

            void ProvideCountNumberOfVisibleViewsets(TreeNode<LightDeskMediaData> treeNode, Dictionary<int, int> input, Dictionary<int, int> output)
            {
                // Counts nodes whose data represents a viewset. Null nodes and null data leave the
                // count unchanged.
                countHelper[0] = treeNode?.Data != null && treeNode.Data.RepresentsViewset() ? countHelper[0] + 1 : countHelper[0];
            }
        }

        /// <inheritdoc />
        public override bool CanChangeMediaFrame(IMediaFrameModel frameToChange, MFType newMediaFrameType)
        {
            // Only a non-null frame that belongs to this workspace can be changed.
            if (frameToChange == null || !(this.MediaFrames.Contains(frameToChange)))
            {
                return false;
            }

            IMediaWorkspaceInstanceExternalDependency wsDependency;
            // An instance dependency, if present, can veto the change.
            wsDependency = this.InstanceExternalDependency;
            if (wsDependency != null && !wsDependency.CanChangeMediaFrame(frameToChange))
            {
                return false;
            }

            // Cannot transfer MIP/MPR to ORT (although general transfer ST to ORP possible):
            if (!this.MediaFrameTypeConfiguration.TryDetermineMFType(frameToChange.MediaRoot, newMediaFrameType, out MFType finalMediaFrameType))
            {
                return false;
            }

            // Transform all frame types that should be mapped to MFType.VolShiftedThick to MFType.VolProjection.
            // Since the VolProjectionType.ShiftedThick enum entry does not adhere to the pattern mentioned in remark (4) of VolProjectionType.
            var finalVolumeProjectionType = finalMediaFrameType.ToVolumeProjectionType();

            // Only volume projection frames can change type. The target type must differ from the
            // current one, and either the projection type already matches or the factory can
            // create a frame of the mapped type.
            if (frameToChange is IMediaFrameVolProjection volProjectionFrame)
            {
                return
                    volProjectionFrame.GetMFType() != finalMediaFrameType &&
                    (
                        volProjectionFrame.ProjectionType == finalVolumeProjectionType ||
                        this.MediaFrameFactory.CanCreateFrame(frameToChange.MediaRoot, finalVolumeProjectionType.ToMFType())
                    );
            }

            // Any other frame kind cannot be changed.
            return false;
        }

        /// <summary>
        /// Adds the instance dependency's objections, or none, to the base objections.
        /// </summary>
        public override IEnumerable<QueryObjection> CanCloseQuery()
        {
            IMediaWorkspaceInstanceExternalDependency mediaWorkspaceCapability;
            mediaWorkspaceCapability = this.InstanceExternalDependency;

            return base.CanCloseQuery().Concat(mediaWorkspaceCapability?.CanCloseQuery() ?? QueryObjection.None);
        }

        /// <inheritdoc />
        public override IEnumerable<QueryObjection> CanRemoveQuery(IEnumerable<IMediaFrameModel> frames)
        {
            // Materialized once because the list is passed to both base and the dependency.
            var framesAsList = frames as IList<IMediaFrameModel> ?? frames.ToList();

            IMediaWorkspaceInstanceExternalDependency mediaWorkspaceCapability;
            bool isOverlayInUser;

            lock (this.Lock)
            {
                mediaWorkspaceCapability = this.ProtectedInstanceExternalDependency;
                isOverlayInUser = this.ProtectedIsOverlayInUse;
            }

            // Combines three sources: base objections, the dependency's objections, and a
            // rejection while the overlay is in use for user input.
            return base.CanRemoveQuery(framesAsList).Concat(mediaWorkspaceCapability?.CanRemoveQuery(framesAsList) ?? QueryObjection.None).Concat(isOverlayInUser ? new QueryRejection("Overlay is currently in use for user input.").AsEnumerable() : QueryObjection.None);
        }

        /// <inheritdoc />
        public override IEnumerable<ISessionPersistenceAware> GetPersistenceObjects()
        {
            // Returns base objects first, then those of every placeholder, then those of every
            // layout constraint, each gathered into a list by Aggregate.
            return
                base.GetPersistenceObjects()
                    .Concat(this.Placeholders.Aggregate(
                        new List<ISessionPersistenceAware>(),
                        (list, placeholder) =>
                        {
                            list.AddRange(placeholder.GetPersistenceObjects());

                            return list;
                        }
                    ))
                    .Concat(this.LayoutConstraints.Aggregate(
                        new List<ISessionPersistenceAware>(),
                        (list, placeholder) =>
                        {
                            list.AddRange(placeholder.GetPersistenceObjects());

                            return list;
                        }
                    ));
        }

        /// <inheritdoc />
        public override void OnClosed()
        {
            // The dependency is notified and then cleared, so later null-conditional calls skip
            // it. The viewset handler is removed before base closing runs.
            this.InstanceExternalDependency?.OnClosed();
            this.InstanceExternalDependency = null;

            this.ViewsetChangedBroker.Changed -= this.HandleViewsetChanged;

            base.OnClosed();
        }

        /// <inheritdoc />
        public override void OnClosing()
        {
            // Set first, before the view is detached.
            this.IsClosing = true;

            LayoutableView layoutableTableViewImpl;

            lock (this.Lock)
            {
                // Taking and clearing the view inside the lock means only this call goes on to
                // unregister it.
                layoutableTableViewImpl = this.LightDeskWorkspaceView;
                this.LightDeskWorkspaceView = null;

                // ensure to unregister the instance from the layout manager
                if (this.IsLayoutTableViewInRegistration)
                {
                    this.IsLayoutTableViewInRegistration = false;
                }
            }

            // When a light desk workspace view goes out of scope (when its workspace changed to synchronizedViewport)
            // there might be a pending message request. Processing this
            // message would result in crash.
            if (layoutableTableViewImpl != null)
            {
                // Commands and the layout manager registration are removed outside the lock, using
                // the captured view.
                this.UnregisterCommonCommands(layoutableTableViewImpl);
                this.LayoutManager.TryUnregisterView(layoutableTableViewImpl);
            }

            // The dependency is told about closing before base closing runs.
            this.InstanceExternalDependency?.OnClosing();

            base.OnClosing();
        }

        #endregion Implementation of MediaSession.VelnoLin.Business.MediaManagement.Contracts.MediaSession.IMediaWorkspaceBase
    }
}
