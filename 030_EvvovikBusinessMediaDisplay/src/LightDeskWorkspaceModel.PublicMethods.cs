/*
 * Public operations and properties of the light desk workspace, which arranges media frames and
 * placeholders in a tree: the leaves give the display order and the inner nodes group leaves into
 * viewsets. Most operations run their body inside ExecuteWithProcessLock, while the simple
 * properties guard their backing fields with Lock and raise PropertyChanged only after leaving it.
 * Edits made by hand (moving, scaling, ElementEdited) switch AutoRequestLayout off, and switching
 * it back on replays viewset handling or requests a layout. Removing a frame from a viewset leaves
 * a placeholder with the same geometry and order position in its place, and closing events are
 * published after the lock is released. Show registers the view with the LayoutManager in two
 * locked phases, so a concurrent call or a failure can be rolled back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Presentation.MediaDisplay.Contracts;
using Evvovik.Sidexis.Business.Common;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.LightDesk;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaFrameEvents;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Resources;
using VelnoLin.Shell;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.TypeMapping;

namespace Evvovik.Business.MediaDisplay
{
    public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
    {
        #region Public Methods

        /// <inheritdoc />
        public override void Remove(IEnumerable<IMediaFrameModel> framesToRemove)
        {
            // Removal and placeholder creation happen under the process lock. RemoveLocked logs
            // and swallows its own exceptions, so the closing events below are published even if
            // the removal failed part way.
            ExecuteWithProcessLock(data => RemoveLocked(framesToRemove));

            // A null input is still passed to RemoveLocked above, which ignores it; here it ends
            // the method before the event loop.
            if (framesToRemove == null)
            {
                return;
            }

            foreach (IMediaFrameModel frame in framesToRemove)
            {
                IMediaBaseModel supplier = frame.MediaRoot;
                // Receivers are the models returned by GetSelfAndAllChildrenModels on the parent
                // of the frame's media root, so models under that same parent are notified too;
                // without a parent, the root's own subtree is used.
                List<IMediaBaseModel> notificationReceivers = supplier.ParentNode?.GetSelfAndAllChildrenModels().ToList() ??
                                                              supplier.GetSelfAndAllChildrenModels().ToList();

                List<Guid> additionalNotificationReceivers = new List<Guid>();
                foreach (IIdentifyable notificationReceiver in notificationReceivers)
                {
                    additionalNotificationReceivers.Add(notificationReceiver.Guid);
                }

                // Published outside the process lock, once per removed frame, carrying the media
                // root's Guid plus the receiver Guids collected above.
                EventAggregator.GetEvent<MediaFrameClosedEvent>().Publish(new MediaFrameClosedEventArgs(supplier.Guid, additionalNotificationReceivers));
            }
        }

        /// <inheritdoc />
        public override void Show()
        {
            // These flags track how far the registration got, so the catch block undoes exactly
            // the steps that completed: the in-registration flag, the stored view, and the
            // LayoutManager registration with its commands.
            bool isNewServiceInstance = false;
            bool isRegistered = false;

            bool isRegistrationCleanupRequired = false;
            bool isModelCleanupRequired = false;
            bool isFlagCleanupRequired = false;

            LayoutableView layoutableView = null;
            try
            {
                lock (Lock)
                {
                    // Another call is between the two locked phases below; this call returns
                    // without doing anything and leaves that registration to finish.
                    if (IsLayoutTableViewInRegistration)
                    {
                        return;
                    }

                    layoutableView = LightDeskWorkspaceView;
                    // With no stored view, a new one is created outside the lock; an existing view
                    // is reused and registered again.
                    if (layoutableView == null)
                    {
                        isNewServiceInstance = true;
                    }

                    // Marks the registration as in progress, so concurrent Show calls return early
                    // until the second locked phase clears it.
                    IsLayoutTableViewInRegistration = true;
                    isFlagCleanupRequired = true;
                }

                if (isNewServiceInstance)
                {
                    // View creation, context help and LayoutManager registration run outside Lock;
                    // only the flag, the stored view and the outcome are decided under it.
                    layoutableView = LayoutManager.CreateLayoutableView<ILightDeskWorkspaceView, ILightDeskWorkspaceViewModel, ILightDeskWorkspaceModel>(
                        ContextCategory.LightDesk, this, null);

                    layoutableView.RegisterContextHelp(Evvovik.Sidexis.Business.Common.Contracts.Help.Help.HelpFilename, Evvovik.MediaDisplay.Resources.Properties.Resources.HelpTitle, "");
                }

                LayoutManager.RegisterView(layoutableView);
                RegisterCommonCommands(layoutableView);
                isRegistrationCleanupRequired = true;

                lock (Lock)
                {
                    // If the flag is still set, nothing cleared it while the view was being
                    // registered, so the view is stored and the flag released. If it was cleared
                    // meanwhile, the registration just made is undone below.
                    if (IsLayoutTableViewInRegistration)
                    {
                        LightDeskWorkspaceView = layoutableView;
                        isModelCleanupRequired = true;
                        IsLayoutTableViewInRegistration = false;
                    }
                    else
                    {
                        isRegistered = true;
                    }
                }

                if (!isRegistered)
                {
                    return;
                }

                // Cleared first so that, if unregistering throws, the catch block does not
                // unregister a second time.
                isRegistrationCleanupRequired = false;
                UnregisterCommonCommands(layoutableView);
                LayoutManager.TryUnregisterView(layoutableView);
            }
            catch
            {
                // The flag is reset only when this call set it and neither stored the view (which
                // already reset it) nor found it cleared by another caller.
                if (isFlagCleanupRequired && !isModelCleanupRequired && !isRegistered)
                {
                    lock (Lock)
                    {
                        IsLayoutTableViewInRegistration = false;
                    }
                }

                if (isModelCleanupRequired)
                {
                    lock (Lock)
                    {
                        LightDeskWorkspaceView = null;
                    }
                }

                if (isRegistrationCleanupRequired)
                {
                    UnregisterCommonCommands(layoutableView);
                    LayoutManager.TryUnregisterView(layoutableView);
                }

                // After the rollback, the original exception propagates to the caller.
                throw;
            }
        }

        #endregion

        #region Public Properties

        /// <inheritdoc />
        public bool AutoRequestLayout
        {
            get
            {
                lock (Lock)
                {
                    return ProtectedAutoRequestLayout;
                }
            }
            set
            {
                // The value is compared and stored under Lock, while logging, PropertyChanged and
                // any follow-up work run after the lock is released. Setting the current value
                // changes nothing and raises no event.
                lock (Lock)
                {
                    if (value == ProtectedAutoRequestLayout)
                    {
                        return;
                    }

                    ProtectedAutoRequestLayout = value;
                }

                Logger.DebugFormat($"Setting {nameof(AutoRequestLayout)} to {value}.");
                RaisePropertyChanged(() => AutoRequestLayout);

                // Only switching on triggers further work; switching off just records the value.
                if (!value)
                {
                    return;
                }

                // The flag starts true and is cleared by the first viewset container, so
                // RequestLayout below runs only when there are no containers. With two containers,
                // HandleViewsetChanged is called twice, each time with that container's Guid and
                // the current order position, and RequestLayout is not called here.
                bool didNotifyAtLeastOnce = true;
                foreach (TreeNode<LightDeskMediaData> viewsetContainer in GetViewsetContainers())
                {
                    didNotifyAtLeastOnce = false;
                    HandleViewsetChanged(new ViewsetChangedPayload(viewsetContainer.Data.Model.Guid, TryGetOrderPositionOfCurrentElement(), false));
                }

                if (didNotifyAtLeastOnce)
                {
                    RequestLayout();
                }
            }
        }

        /// <inheritdoc />
        public ILightDeskLayoutTemplate LayoutTemplate
        {
            get
            {
                lock (Lock)
                {
                    return ProtectedLayoutTemplate;
                }
            }

            protected set
            {
                lock (Lock)
                {
                    // Reference comparison: assigning the same template instance raises no event.
                    // The setter is protected, so outside callers go through SetLayout.
                    if (value == ProtectedLayoutTemplate)
                    {
                        return;
                    }

                    ProtectedLayoutTemplate = value;
                }

                RaisePropertyChanged(() => LayoutTemplate);
            }
        }

        /// <inheritdoc />
        public IOwsReadOnlyList<IPlaceholderModel> Placeholders
        {
            get
            {
                lock (Lock)
                {
                    return ProtectedPlaceholders;
                }
            }
        }

        /// <inheritdoc />
        public IPlaceholderModel CurrentPlaceholder
        {
            get
            {
                lock (Lock)
                {
                    return ProtectedCurrentPlaceholder;
                }
            }

            set
            {
                lock (Lock)
                {
                    if (value == ProtectedCurrentPlaceholder)
                    {
                        return;
                    }

                    ProtectedCurrentPlaceholder = value;
                }

                RaisePropertyChanged(() => CurrentPlaceholder);
            }
        }

        /// <inheritdoc />
        public Size VisibleSize
        {
            get
            {
                lock (Lock)
                {
                    return ProtectedVisibleSize;
                }
            }

            set
            {
                lock (Lock)
                {
                    // Size equality compares Width and Height, so an unchanged size neither raises
                    // PropertyChanged nor requests a layout.
                    if (value == ProtectedVisibleSize)
                    {
                        return;
                    }

                    ProtectedVisibleSize = value;
                }

                RaisePropertyChanged(nameof(VisibleSize));
                // Unlike the other properties, a new visible size also triggers a layout pass,
                // after the lock is released.
                RequestLayout();
            }
        }

        /// <inheritdoc />
        public bool IsClosing
        {
            get
            {
                lock (Lock)
                {
                    return ProtectedIsClosing;
                }
            }

            protected set
            {
                lock (Lock)
                {
                    if (value == ProtectedIsClosing)
                    {
                        return;
                    }

                    ProtectedIsClosing = value;
                }

                RaisePropertyChanged(nameof(IsClosing));
            }
        }

        /// <inheritdoc />
        public bool IsOverlayInUse
        {
            get
            {
                lock (Lock)
                {
                    return ProtectedIsOverlayInUse;
                }
            }

            set
            {
                lock (Lock)
                {
                    if (value == ProtectedIsOverlayInUse)
                    {
                        return;
                    }

                    ProtectedIsOverlayInUse = value;
                }

                RaisePropertyChanged(nameof(IsOverlayInUse));
            }
        }

        #endregion

        #region Public Methods

        /// <inheritdoc />
        public void Add(IEnumerable<IMediaSummaryContainer> media, Point anchor, bool centeredAnchor)
        {
            // The out value returned by the full overload is discarded.
            Add(media, anchor, centeredAnchor, out _);
        }

        /// <inheritdoc />
        public void ElementEdited()
        {
            // Any manual edit of an element turns automatic layout off, under the process lock.
            ExecuteWithProcessLock(data => AutoRequestLayout = false);
        }

        /// <inheritdoc />
        public bool IsFrameInViewsetMode(IMediaFrameModel frame)
        {
            // ExecuteWithProcessLock returns object, so the result of the Perform method is
            // unboxed here; the other query methods use the same pattern.
            return (bool)ExecuteWithProcessLock(data => PerformIsFrameInViewsetMode(frame));
        }

        /// <inheritdoc />
        public bool CanFramePerformViewsetRetake(IMediaFrameModel frame)
        {
            return (bool)ExecuteWithProcessLock(data => PerformCanFramePerformViewsetRetake(frame));
        }

        /// <inheritdoc />
        public bool IsViewsetOpened(IScanModel scanModel)
        {
            return (bool)ExecuteWithProcessLock(data => PerformIsViewsetOpened(scanModel));
        }

        /// <inheritdoc />
        public void Remove(IEnumerable<IPlaceholderModel> placeholdersToRemove)
        {
            ExecuteWithProcessLock(data =>
            {
                if (placeholdersToRemove == null)
                {
                    return null;
                }

                // The input is materialized once, so the checks and the removal below enumerate a
                // fixed list; an argument that is already a list is used as is.
                IList<IPlaceholderModel> itemsToRemove = placeholdersToRemove as IList<IPlaceholderModel> ?? placeholdersToRemove.ToList();
                if (!itemsToRemove.Any())
                {
                    return null;
                }

                // The selection is moved off the current placeholder before PerformRemove runs.
                IPlaceholderModel currentElement = CurrentPlaceholder;
                if (itemsToRemove.Contains(currentElement))
                {
                    SelectElementOnRemove(itemsToRemove, currentElement);
                }

                // The frames argument is null, so only placeholders are removed, and no
                // replacement placeholders are created here, unlike in RemoveLocked.
                PerformRemove(null, itemsToRemove);
                PerformRequestLayout(false);

                return null;
            });
        }

        /// <inheritdoc />
        public void RequestLayout()
        {
            PerformRequestLayout(false);
        }

        /// <inheritdoc />
        public void ScaleFrame(IMediaFrameModel frame, double delta)
        {
            ExecuteWithProcessLock(data =>
            {
                // A null frame is ignored silently, unlike in SetFramePosition, which throws.
                if (frame == null)
                {
                    return null;
                }

                // CalculateRescaledSize derives the new size from the current size and delta;
                // width and height are then written back to the frame.
                Size rescaled = CalculateRescaledSize(new Size(frame.Width, frame.Height), delta);
                frame.Width = rescaled.Width;
                frame.Height = rescaled.Height;

                // Scaling counts as a manual edit and stops automatic layout.
                AutoRequestLayout = false;

                return null;
            });
        }

        /// <inheritdoc />
        public void ScalePlaceholder(IPlaceholderModel placeholder, double delta)
        {
            ExecuteWithProcessLock(data =>
            {
                if (placeholder == null)
                {
                    return null;
                }

                Size rescaled = CalculateRescaledSize(new Size(placeholder.Width, placeholder.Height), delta);
                placeholder.Width = rescaled.Width;
                placeholder.Height = rescaled.Height;

                AutoRequestLayout = false;

                return null;
            });
        }

        /// <inheritdoc />
        public void SetFramePosition(IMediaFrameModel frame, double x, double y)
        {
            ExecuteWithProcessLock(data =>
            {
                // Only frames held by this workspace may be positioned; anything else throws
                // OwsInvalidArgumentException naming the parameter.
                if (frame == null || !MediaFrames.Contains(frame))
                {
                    throw new OwsInvalidArgumentException("Parameter invalid", nameof(frame));
                }

                // Negative coordinates are clamped to zero: x = -12.5 and y = 40 place the frame
                // at (0, 40).
                frame.X = Math.Max(0, x);
                frame.Y = Math.Max(0, y);
                AutoRequestLayout = false;

                return null;
            });
        }

        /// <inheritdoc />
        public void SetLayout(ILightDeskLayoutTemplate layoutTemplate)
        {
            // Null is rejected before the process lock is taken.
            Assertion.NotNull(layoutTemplate, () => layoutTemplate);
            ExecuteWithProcessLock(data => LayoutTemplate = layoutTemplate);
        }

        /// <inheritdoc />
        public void SetPlaceholderPosition(IPlaceholderModel placeholder, double x, double y)
        {
            ExecuteWithProcessLock(data =>
            {
                // Same rule as in SetFramePosition, checked against Placeholders; this exception
                // carries no message or parameter name.
                if (placeholder == null || !Placeholders.Contains(placeholder))
                {
                    throw new OwsInvalidArgumentException();
                }

                placeholder.X = Math.Max(0, x);
                placeholder.Y = Math.Max(0, y);
                AutoRequestLayout = false;

                return null;
            });
        }

        /// <inheritdoc />
        public IScanModel TryGetViewsetScanModel(IMediaFrameModel frame)
        {
            return (IScanModel)ExecuteWithProcessLock(data => PerformTryGetViewsetScanModel(frame));
        }

        /// <summary>
        /// Returns all items in order.
        /// </summary>
        public IList<IIdentifyable> GetItems()
        {
            // Runs without the process lock. Leaves are taken in tree order: a placeholder leaf
            // yields its placeholder, a frame leaf yields its frame only while MediaFramesInternal
            // still contains it, and the nulls from other frame leaves are dropped.
            return RepresentationTree.GetLeaves().Select(leaf => leaf.Data.RepresentsPlaceholder() ? (IIdentifyable)leaf.Data.Placeholder : (MediaFramesInternal.Contains(leaf.Data.Frame) ? leaf.Data.Frame : null)).Where(
                identifiable => identifiable != null).ToList();
        }

        /// <inheritdoc />
        public IMediaWorkspaceModelInternal GetInstance()
        {
            return (IMediaWorkspaceModelInternal)ExecuteWithProcessLock(data =>
            {
                // A fresh instance from the factory receives this prototype's logical type and
                // category names.
                LightDeskWorkspaceModel instance = LightDeskWorkspaceFactory();
                instance.LogicalTypeName = LogicalTypeName;
                instance.LogicalCategoryName = LogicalCategoryName;

                IMediaWorkspacePrototypeExternalDependency publicModelFactory = PrototypeExternalDependency;
                // Without a prototype dependency, the new instance gets no instance dependency;
                // otherwise one is created for it from the prototype.
                if (publicModelFactory == null)
                {
                    return instance;
                }

                instance.InstanceExternalDependency = publicModelFactory.Create(instance);

                return instance;
            });
        }

        /// <inheritdoc />
        public void SetPrototypeExternalDependency(IMediaWorkspacePrototypeExternalDependency externalDependency)
        {
            ExecuteWithProcessLock(data =>
            {
                // GetInstance reads this value when equipping later instances; instances already
                // created keep the dependency they were given.
                PrototypeExternalDependency = externalDependency;
                return null;
            });
        }

        /// <inheritdoc />
        public void SetTypeNames(string logicalTypeName, string logicalCategoryName)
        {
            ExecuteWithProcessLock(data =>
            {
                LogicalTypeName = logicalTypeName;
                LogicalCategoryName = logicalCategoryName;
                return null;
            });
        }

        /// <inheritdoc />
        public bool CanSetViewFocus(ViewFocusState info)
        {
            return (bool)ExecuteWithProcessLock(data => PerformCanSetViewFocus(info));
        }

        /// <inheritdoc />
        public void SetViewFocus(ViewFocusState info)
        {
            // The current frame is read before the process lock. With no current frame, the call
            // does nothing and the state is not validated.
            IMediaFrameModel frame = CurrentMediaFrame;
            if (frame == null)
            {
                return;
            }

            ExecuteWithProcessLock(data =>
            {
                // Validation is repeated inside the lock, and a failed check throws instead of
                // returning quietly.
                if (!PerformCanSetViewFocus(info))
                {
                    throw new OwsInvalidOperationException("Cannot restore finding view state.");
                }

                Logger.DebugFormat($"Restoring view focus state: {info}");

                // An unknown persistence ID keeps the frame's current type and is only logged.
                // When the type differs, ChangeMediaFrame is called and the current frame is read
                // again, so zoom and focus go to the frame that is current afterwards.
                if (MFTypes.TryGetByPersistenceID(info.LogicalViewTypeName, out MFType mfType))
                {
                    if (frame.GetMFType() != mfType)
                    {
                        ChangeMediaFrame(frame, mfType);
                        frame = CurrentMediaFrame;
                    }
                }
                else
                {
                    Logger.DebugFormat($"Could not restore media frame type from name: '{info.LogicalViewTypeName}'");
                }

                frame.Zoom = info.Zoom;
                frame.SetDisplayFocus(info.DisplayFocus);

                // The interaction is reset before the optional clipping restore below.
                SetInteraction(new NoSpecificInteraction());

                // The clipping plane is restored only when the metadata flag is true and the
                // current frame is a 3D volume frame; GetViewFocus calls StoreClippingPlane under
                // the matching condition.
                if (info.AdditionalMetaData.GetValue<bool>("Clipping3DInteraction", null) && CurrentMediaFrame is IMediaFrameVol3DModel volFrame)
                {
                    RestoreClippingPlane(info.AdditionalMetaData, volFrame);
                }

                return null;
            });
        }

        /// <inheritdoc />
        public ViewFocusState GetViewFocus()
        {
            // The frame and type name are captured before the process lock and used inside it.
            IMediaFrameModel frame = CurrentMediaFrame;
            string typeName = LogicalTypeName;
            return (ViewFocusState)ExecuteWithProcessLock(data =>
            {
                // With no current frame, the result is null, and null is what gets logged and
                // returned.
                ViewFocusState info = frame != null ? new ViewFocusState(frame.MediaRoot, frame.GetMFType().PersistenceID, typeName, frame.FocusPoint.Position, frame.DisplayFocus, frame.Zoom) : null;
                // Clipping data is stored only while a Clipping3DInteraction is active on a 3D
                // volume frame.
                if (info != null && Interaction is Clipping3DInteraction && frame is IMediaFrameVol3DModel volFrame)
                {
                    StoreClippingPlane(info, volFrame);
                }

                Logger.DebugFormat($"Returning view focus state: {info}");

                return info;
            });
        }

        /// <inheritdoc />
        public IEnumerable<IMediaFrameModel> ExportableMediaFrames
        {
            get
            {
                // For this logical type, only the first frame is exported; otherwise a list copy
                // of all frames is returned. Neither path takes the process lock.
                if ("Examination3D" == LogicalTypeName)
                {
                    return MediaFrames[0].AsEnumerable();
                }

                return MediaFrames.ToList();
            }
        }

        /// <inheritdoc />
        public override bool ShouldBePersisted()
        {
            // Every light desk workspace reports that it should be persisted.
            return true;
        }

        #endregion

        #region Private Methods

        private object RemoveLocked(IEnumerable<IMediaFrameModel> framesToRemove)
        {
            // Any exception in the body is logged and swallowed, and the method always returns
            // null. After a failure, PostRemove is not called and the remaining frames are not
            // processed.
            try
            {
                if (framesToRemove == null)
                {
                    return null;
                }

                // Same materialization and empty check as in the placeholder overload of Remove.
                IList<IMediaFrameModel> itemsToRemove = framesToRemove as IList<IMediaFrameModel> ?? framesToRemove.ToList();
                if (!itemsToRemove.Any())
                {
                    return null;
                }

                IMediaWorkspaceInstanceExternalDependency externalDependency = InstanceExternalDependency;
                // PreRemove sees the items before any state changes; PostRemove at the end
                // receives the same list after the layout pass.
                externalDependency?.PreRemove(itemsToRemove);

                IMediaFrameModel currentElement = CurrentMediaFrame;
                if (itemsToRemove.Contains(currentElement))
                {
                    SelectElementOnRemove(itemsToRemove, currentElement);
                }

                // Keyed by the element being removed; the value is its parent node, which is the
                // viewset node the replacement placeholder goes under.
                Dictionary<IIdentifyable, TreeNode<LightDeskMediaData>> viewsetParents = new Dictionary<IIdentifyable, TreeNode<LightDeskMediaData>>();
                // The traversal records the parent of each matching node as its viewset, so each
                // new placeholder goes under the parent of the frame it replaces.
                RepresentationTree.Traverse<IList<IMediaFrameModel>, IList<IMediaFrameModel>>((treeNode, input, output) =>
                {
                    IIdentifyable element = treeNode.Data.RepresentsPlaceholder() ? (IIdentifyable)treeNode.Data.Placeholder : treeNode.Data.Frame;
                    if (itemsToRemove.Contains<IIdentifyable>(element))
                    {
                        viewsetParents[element] = treeNode.Parent;
                    }
                }, itemsToRemove, itemsToRemove);

                // PerformRemove returns the removed tree nodes; placeholder nodes among them are
                // dropped without replacement.
                foreach (TreeNode<LightDeskMediaData> removedNode in PerformRemove(itemsToRemove, null))
                {
                    if (removedNode.Data.RepresentsPlaceholder())
                    {
                        continue;
                    }

                    viewsetParents.TryGetValue(removedNode.Data.Frame, out TreeNode<LightDeskMediaData> viewsetTreeNode);
                    if (viewsetTreeNode == null)
                    {
                        // A removed frame must have a recorded parent; otherwise this exception
                        // stops the rest of the removal and is logged by the catch block.
                        throw new OwsDeleteException("removed tree node does not have a parent node");
                    }

                    Guid viewsetGuid = viewsetTreeNode.Data.Guid;

                    // The placeholder keeps the viewset Guid and the removed node's order
                    // position, which must be stored as an int. Example: a frame at order position
                    // 3 in viewset V, at (100, 50) with size 200 x 150, becomes a placeholder for
                    // V at position 3 with the same rectangle.
                    IPlaceholderModel placeholder = new PlaceholderModel(viewsetGuid, (int)removedNode.Data.AdditionalData[KeyAdditionalDataOrderPosition]);
                    placeholder.X = removedNode.Data.Frame.X;
                    placeholder.Y = removedNode.Data.Frame.Y;
                    placeholder.Width = removedNode.Data.Frame.Width;
                    placeholder.Height = removedNode.Data.Frame.Height;

                    LightDeskMediaData placeholderData = new LightDeskMediaData
                    {
                        Placeholder = placeholder,
                        Constraint = removedNode.Data.Constraint
                    };
                    // The new node carries its order position under the same key the removed node
                    // used.
                    placeholderData.AdditionalData.Add(KeyAdditionalDataOrderPosition, placeholder.OrderPosition);

                    // The placeholder node is added under the viewset node and also to the backing
                    // list of Placeholders.
                    viewsetTreeNode.Add(new TreeNode<LightDeskMediaData> { Data = placeholderData });
                    ProtectedPlaceholders.Add(placeholder);
                }

                // A single layout pass runs after all replacements.
                PerformRequestLayout(false);
                externalDependency?.PostRemove(itemsToRemove);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            return null;
        }

        #endregion
    }
}
