namespace Evvovik.Business.MediaCompare
{
    using VelnoLin.Business.MediaManagement;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
    using VelnoLin.Business.MediaManagement.Interaction;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Shell.Contracts.Layout;
    using VelnoLin.Shell.Contracts.UserInput;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Context;
    using VelnoLin.Tools.Exceptions;
    using VelnoLin.Tools.Types;
    using Resources;
    using Evvovik.Presentation.MediaCompare;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
    using Evvovik.Sidexis.Business.Common.MediaFrame;
    using Evvovik.Sidexis.Business.Common.MediaWorkspace;
    using Evvovik.Sidexis.Common.Resources;
    using Evvovik.Sidexis.Presentation.Common;
    using Evvovik.Sidexis.Presentation.Common.Contracts;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using static VelnoLin.Business.MediaManagement.MediaSession.MediaWorkspaceDefinitions;

    /// <summary>
    /// Manages the MediaWorkspace (Receives media to be displayed by the UI controller).
    /// </summary>
    public partial class MediaCompareModel : DynamicMediaWorkspaceBase, IViewFocusStateProvider
    {
        #region Methods
        /// <summary>
        /// Determines, whether this instance can add the specified frames.
        /// </summary>
        /// <param name="addFramesContext">The add frames context.</param>
        /// <returns>
        ///   <c>true</c> if this instance can add the specified frames; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanAdd(AddFramesContext addFramesContext)
        {
            // Frames with no summary container are dropped before the count-based check, so they
            // never count toward the limits.
            var containers = addFramesContext.Frames.Select(GetSummaryContainer).Where(x => x is not null);
            return CanAdd(containers);
        }

        /// <summary>
        /// Determines whether this instance [can add placeholder] the specified resulting count.
        /// </summary>
        /// <param name="resultingCount">The resulting count.</param>
        /// <param name="openVolumesCount">The count of all opened 3D volumes.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can add placeholder] the specified resulting count; otherwise, <c>false</c>.
        /// </returns>
        public bool CanAddPlaceholder(int resultingCount, int openVolumesCount)
        {
            // Both limits must hold. For example, with a primary-monitor maximum of 4, a resulting
            // count of 5 is refused. With a 3D maximum of 2, a third volume is refused because the
            // check is strictly less than.
            if (resultingCount > _configuration.MaximumNumberMfOpenPrimaryMonitor)
            {
                return false;
            }

            return openVolumesCount < _configuration.MaximumNumberOpened3DVolumes;
        }

        /// <summary>
        /// Determines whether this instance can change the media frame type (e.g. panorex)
        /// </summary>
        /// <param name="frameToChange">The frame to change.</param>
        /// <param name="newMediaFrameType">New type of the media frame.</param>
        /// <returns>
        ///   <c>true</c> if this instance can change media frame type; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanChangeMediaFrame(IMediaFrameModel frameToChange, MFType newMediaFrameType)
        {
            if (frameToChange is null || !MediaFrames.Contains(frameToChange))
            {
                return false;
            }

            var frames3D = MediaFrames.OfType<IMediaFrameVolProjection>().ToList();

            // While any frames are still being registered, the frame type cannot change. The set
            // is read under its own lock because registration updates it elsewhere.
            lock (_framesBeingRegistered)
            {
                if (_framesBeingRegistered.Any())
                {
                    return false;
                }
            }

            if (!MFTypes.TryDetermineMFType(frameToChange.MediaRoot, newMediaFrameType, out var specificFrameType))
            {
                return false;
            }

            // The requested type is allowed only when some open 3D frame shows the persistence ID
            // it represents. With no 3D frames open, this check always returns false.
            if (frames3D.All(x => x.MediaSummary.PersistenceID.Value != specificFrameType.RepresentedPersistenceID))
            {
                return false;
            }

            // Every open 3D volume must also accept image settings for that persistence ID; a
            // single refusal blocks the change.
            return frames3D.All(x => x.Volume3DModel.Can3DImageSettingsBeSet(specificFrameType.RepresentedPersistenceID));
        }

        /// <summary>
        /// Determines whether this instance [can set view focus] the specified information.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can set view focus] the specified information; otherwise, <c>false</c>.
        /// </returns>
        public bool CanSetViewFocus(ViewFocusState info)
        {
            if (CurrentMediaFrame is null)
            {
                return false;
            }

            // A focus state can be restored only onto the frame whose media root matches the
            // stored display focus. Otherwise SetViewFocus throws.
            return CurrentMediaFrame.MediaRoot == info.DisplayFocus;
        }

        /// <summary>
        /// Gets this instance.
        /// </summary>
        /// <returns></returns>
        public IMediaWorkspaceModelInternal GetInstance()
        {
            return _mediaCompareWorkspaceFactory();
        }

        /// <summary>
        /// Gets the view focus.
        /// </summary>
        /// <returns></returns>
        public ViewFocusState GetViewFocus()
        {
            var openMediaFrame = (IMediaFrameModel)CurrentMediaFrame;

            if (openMediaFrame is null)
            {
                return null;
            }

            // The state records the current frame's persistence ID under this workspace's name.
            // SetViewFocus later reads that field back to look up the frame type.
            ViewFocusState info = new(openMediaFrame.MediaRoot, openMediaFrame.MediaSummary.PersistenceID.Value, Name, openMediaFrame.FocusPoint, openMediaFrame.ImageInteraction, openMediaFrame.ZoomFactor);

            // The clipping plane is saved only while clipping interaction is active on a 3D volume
            // frame. The "Clipping3DInteraction" flag read back in SetViewFocus depends on this.
            if (Interaction is Clipping3DInteraction
                && openMediaFrame is IMediaFrameVol3DModel vol3DModel)
            {
                StoreClippingPlane(info, vol3DModel);
            }

            return info;
        }

        /// <summary>
        /// Handles the OnClosed-Event of this instance
        /// </summary>
        public override void OnClosed()
        {
            // The current frame is cleared before the base close runs, so nothing handled during
            // closing can act on a frame that is being closed.
            CurrentMediaFrame = null;

            base.OnClosed();

            _compareViewModel?.OnClosed();
            _compareViewModel = null;
        }

        /// <summary>
        /// Handles the OnClosing-Event of this instance
        /// </summary>
        public override void OnClosing()
        {
            base.OnClosing();

            // Any registration algorithm still running is cancelled while holding the same lock
            // that guards its cancellation source. The source is then set to null so it is not
            // cancelled a second time.
            lock (_currentRegistrationAlgorithmCancellationSourceLock)
            {
                _currentRegistrationAlgorithmCancellationSource?.Cancel();
                _currentRegistrationAlgorithmCancellationSource = null;
            }

            // There is nothing to unregister when Show was never called.
            if (_mediaCompareView is not null)
            {
                _layoutManager.TryUnregister(_mediaCompareView);
                UnregisterCommonCommands(_mediaCompareView);
            }

            _compareViewModel?.OnClosing();
        }

        /// <summary>
        /// Called when the placeholder MediaFrame is clicked.
        /// </summary>
        public void OnPlaceHolderClicked()
        {
            // The gallery view is looked up among the dialog views once and then cached. If none
            // is found, the lookup is tried again on the next click.
            if (_mediaGallery is null)
            {
                var registeredMediaGalleries = _layoutManager.GetRegisteredViewsByCategory(ContextCategory.Dialog);

                _mediaGallery = registeredMediaGalleries.FirstOrDefault(x => x.ViewModel is MediaGalleryViewModel);
            }

            if (_mediaGallery is null)
            {
                _logger.Warn("There is no MediaGallery layout view!");

                return;
            }

            _layoutManager.Show(_mediaGallery);
        }

        /// <summary>
        /// Removes the media-frames from this workspace.
        /// </summary>
        /// <param name="frames">The media-frame to be removed.</param>
        public override void Remove(IEnumerable<IMediaFrameModel> frames)
        {
            var frameList = frames.ToList();
            using (_userInputController.LockWithProgress())
            {
                try
                {
                    // The bulk change groups every removal into a single collection update rather
                    // than one per frame.
                    using (MediaFramesInternal.BeginBulkChange())
                    {
                        foreach (var frame in frameList)
                        {
                            // Each frame is taken out of the collection and out of synchronization
                            // before it is closed, so no synchronized zoom or pan reaches a frame
                            // that is shutting down. The medium is released next, and only then is
                            // MediaRoot cleared.
                            MediaFramesInternal.Remove(frame);
                            DeregisterFrameFromSynchronization(frame);
                            frame.OnClosing();
                            frame.OnClosed();
                            ReleaseMediumForFrame(frame);
                            frame.MediaRoot = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("Exception caught during execution of HandleFramesRemovedAndReleaseLocks" + ex.StackTrace);

                    throw;
                }
                finally
                {
                    // The media update runs even when a removal throws, so the workspace still
                    // matches whatever frames are left. The exception is logged and then rethrown
                    // to the caller.
                    UpdateMedia();
                }

                // When the current frame was among those removed, focus moves to the last
                // remaining frame. If no frames are left, it becomes null.
                if (frameList.Contains(CurrentMediaFrame))
                {
                    var frame = MediaFrames.LastOrDefault(mf => !frameList.Contains(mf));

                    CurrentMediaFrame = frame;
                }

                // The snapshot is iterated so that deregistering a frame cannot change the
                // collection being looped over. The same snapshot then rebuilds zoom and panning
                // synchronization for the frames that remain.
                var temp = MediaFrames.ToList(); // Clone the list.
                foreach (var frame in temp)
                {
                    DeregisterFrameFromSynchronizationOnlyZoomPanning(frame);
                }

                InitializeZoomAndPanning(temp);
            }

            // Set synchronized focus when media frames count is at most 1
            if (MediaFrames.Count <= 1)
            {
                IsFocusSynchronized = true;
            }
        }

        /// <summary>
        /// Sets the view focus.
        /// </summary>
        /// <param name="info">The area of interest info.</param>
        /// <exception cref="OwsInvalidOperationException">Cannot restore finding view state.</exception>
        public void SetViewFocus(ViewFocusState info)
        {
            if (!CanSetViewFocus(info))
            {
                throw new OwsInvalidOperationException("Cannot restore finding view state.");
            }

            // If the stored name matches no known type, the type change is skipped and only the
            // focus point and interaction are restored.
            if (!MFTypes.TryGetByPersistenceID(info.LastWorkspaceName, out MFType workspaceType))
            {
                Logger.DebugFormat("Could not restore media frame type from name: '{0}'", info.LastWorkspaceName);
            }
            else if (((IMediaFrameModel)CurrentMediaFrame).GetMFType() != workspaceType)
            {
                ChangeMediaFrame(CurrentMediaFrame, workspaceType);
            }

            ((IMediaFrameModel)CurrentMediaFrame).FocusPoint = info.DisplayFocus;
            ((IMediaFrameModel)CurrentMediaFrame).ImageInteraction = info.ImageInteraction;

            if (info.State.GetValue<bool>("Clipping3DInteraction", null)
                && CurrentMediaFrame is IMediaFrameVol3DModel frameVol)
            {
                RestoreClippingPlane(info.State, frameVol);
            }
        }

        /// <summary>
        /// Shows this instance.
        /// </summary>
        public override void Show()
        {
            // The view and its view model are created only once. Every call still registers the
            // view and the common commands again, which OnClosing then undoes.
            if (_mediaCompareView is null)
            {
                var compareViewModel = _mediaCompareViewModelFactory();
                compareViewModel.Model = this;
                _compareViewModel = compareViewModel;
                var mediaCompareView = new MediaCompareView(compareViewModel);
                _mediaCompareView = new(mediaCompareView, ContextCategory.Workspace);
                _mediaCompareView.RegisterContextHelp(StringTable.HelpFileName, WsHelpKeywords.MediaCompareWorkspaceID, "", StringTable.ModuleID);
            }

            _layoutManager.Register(_mediaCompareView);
            RegisterCommonCommands(_mediaCompareView);
        }

        /// <summary>
        /// Toggles the focus synchronization.
        /// </summary>
        public void ToggleSynchronizeFocus()
        {
            IsFocusSynchronized = !IsFocusSynchronized;
        }
        #endregion Methods
    }
}
