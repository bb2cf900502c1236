/*
 * Exposes the diagnosis view model's public surface: the selected finding, the findings
 * collection, the diagnosis model, and commands that commit, lock or unlock findings. Setting the
 * selected finding or the model takes the shared _lock and moves event subscriptions from the old
 * object to the new one. Change notifications and refreshes run only after that lock is released.
 * Changing the selected finding also replaces the odontogram helper that keeps the selected
 * regions in step with the finding's anatomic regions. View focus is copied between a finding and
 * the current media workspace in both directions, and disposal releases any read locks still held.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.UI.Controls.Odontogram.Model;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Presentation.Diagnosis.Contracts;
using Evvovik.Exposure.Client;

namespace Evvovik.Presentation.Diagnosis
{
    internal sealed partial class DiagnosisViewModel : ViewModelBase, IDiagnosisViewModel
    {
        public IFindingViewModel SelectedFinding
        {
            get
            {
                lock (_lock)
                    return _selectedFinding;
            }
            set
            {
                lock (_lock)
                {
                    // Assigning the same finding again returns here, so no handlers are moved and
                    // no property change is raised.
                    if (_selectedFinding == value)
                    {
                        return;
                    }

                    if (_selectedFinding != null)
                    {
                        UnsubscribePropertyChanged(_selectedFinding, new PropertyChangedEventHandler(HandleFindingPropertyChanged));
                    }

                    // The previous helper's sync is stopped on every change. If the new finding is
                    // null or has no regions, no new helper is built, and the field keeps the
                    // stopped one.
                    if (_odontogramHelper != null)
                    {
                        StopOdontogramSync(_odontogramHelper);
                    }

                    _selectedFinding = value;
                    if (_selectedFinding != null)
                    {
                        SubscribePropertyChanged(_selectedFinding, new PropertyChangedEventHandler(HandleFindingPropertyChanged));
                    }

                    if (_selectedRegions != null && value?.AnatomicRegions != null)
                    {
                        // The shared selection is emptied before the new helper starts, so regions
                        // from the previous finding do not carry over into the new finding's
                        // odontogram.
                        _selectedRegions.Clear();
                        _odontogramHelper = new OdontogramHelper(_selectedRegions, value.AnatomicRegions, _uiDispatcher);
                        _odontogramHelper.StartSync();
                        RaiseOdontogramResetNotification(_odontogramHelper, value.AnatomicRegions);
                    }
                }

                // These notifications are raised outside the lock, so handlers that read
                // SelectedFinding again do not run while _lock is held.
                RaisePropertyChanged(nameof(SelectedFinding));
                RaisePropertyChanged(nameof(FindingWithMatchingDoctorSelected));
                RaisePropertyChanged(nameof(IsFindingModificationEnabled));
            }
        }

        public ObservableCollection<IFindingViewModel> Findings => findingViewModels;

        public bool IsDescriptionUnsaved
        {
            get
            {
                IFindingViewModel selectedFinding = SelectedFinding;
                if (selectedFinding == null)
                {
                    return false;
                }

                // With no selection there is nothing to save, so the result is false. Otherwise
                // the selected finding's local text-modification flag decides.
                return GetIsTextModifiedLocally(selectedFinding);
            }
        }

        public IDiagnosisModel Model
        {
            get
            {
                lock (_lock)
                    return _model;
            }
            set
            {
                lock (_lock)
                {
                    if (_model == value)
                        return;
                    // The handler moves from the old model to the new one, so only the current
                    // model's media changes trigger a refresh.
                    if (_model != null)
                        UnsubscribeCurrentMediaBaseModelChanged(_model, new EventHandler(RefreshInDispatchedContext));
                    _model = value;
                    if (_model != null)
                        SubscribeCurrentMediaBaseModelChanged(_model, new EventHandler(RefreshInDispatchedContext));
                }

                // The refresh runs outside the lock, and only when the model actually changed.
                RefreshInDispatchedContext(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Each missing piece returns silently: no selection, no finding, no stored focus, or a
        /// workspace that cannot hold a view focus. If the provider rejects the stored focus, it is
        /// not applied either.
        /// </summary>
        public void RestoreViewStateFromSelectedModel()
        {
            var selectedFinding = SelectedFinding;
            if (selectedFinding == null)
            {
                return;
            }

            var finding = GetFinding(selectedFinding);
            if (finding == null)
            {
                return;
            }

            var viewFocusState = GetFindingViewFocus(finding);
            if (viewFocusState == null)
            {
                return;
            }

            // Unlike TrySaveViewState, this path gets the session or creates one, so restoring can
            // open a session that saving would not.
            var viewFocusStateProvider = GetCurrentMediaWorkspace(GetOrCreateCurrentMediaSession(_mediaSessionManager)) as IViewFocusStateProvider;
            if (viewFocusStateProvider == null)
            {
                return;
            }

            if (!CanSetViewFocus(viewFocusStateProvider, GetFindingViewFocus(GetFinding(SelectedFinding))))
            {
                return;
            }

            viewFocusStateProvider.SetViewFocus((ViewFocusState)GetFindingViewFocus(GetFinding(SelectedFinding)));
        }

        public void TrySaveViewState(IFindingModel findingModel)
        {
            if (findingModel == null)
            {
                return;
            }

            var mediaSession = GetCurrentMediaSession(_mediaSessionManager);
            // Without a current session or workspace, the finding's stored view focus is left
            // unchanged.
            var mediaWorkspaceModel = (IMediaWorkspaceModel)(mediaSession != null ? GetCurrentMediaWorkspace(mediaSession) : null);
            if (mediaWorkspaceModel == null)
            {
                return;
            }

            findingModel.ViewFocus = (ViewFocusState)GetViewFocusOrDefault(mediaWorkspaceModel);
        }

        public void CommitCurrentItem()
        {
            // The command runs with a null argument, and the method name is passed as its label.
            ExecuteCommand<IFindingModel>(HandleCommitRequested, null, nameof(CommitCurrentItem));
        }

        public void LockItem(IFindingViewModel findingViewModel)
        {
            // The context carries this view model and the target finding, so its RequestWriteLock
            // method can act as the command handler.
            var lockItemContext = new LockItemContext();
            lockItemContext.ViewModel = this;
            lockItemContext.findingViewModel = findingViewModel;
            ExecuteCommand<IFindingModel>(lockItemContext.RequestWriteLock, null, nameof(LockItem));
        }

        public void UnlockItems()
        {
            ExecuteCommand<IFindingModel>(HandleReleaseRequested, null, nameof(UnlockItems));
        }

        /// <summary>
        /// Updates the enabled state based on write-locked media and returns it.
        /// </summary>
        public bool OnSelectedFindingModified()
        {
            UpdateIsEnabledBasedOnWriteLockedMedium();
            return IsEnabled;
        }

        public async void RegisterForNotificationsAndEventsAsync()
        {
            var uiThread = await _uiDispatcher.SynchronizeWithUIThreadOrAsync();
        }

        public async void DeregisterFromNotificationsAndEventsAsync()
        {
            var uiThread = await _uiDispatcher.SynchronizeWithUIThreadOrAsync();
        }

        protected override void Dispose(bool disposing)
        {
            // The flag makes cleanup run once, while base.Dispose is still called on every call.
            if (!_isDisposed)
            {
                DeregisterFromNotificationsAndEvents();
                foreach (var findingViewModel in Findings)
                {
                    // Unsaved user edits are only logged with the finding's Guid. They are not
                    // saved here.
                    if (findingViewModel.IsUserModified)
                    {
                        _logger.Warn("Finding with modification detected by dispose. Guid: " + ((IIdentifyable)findingViewModel.Finding).Guid);
                    }
                }

                try
                {
                    // The list is copied and the field cleared before the release call, so the
                    // held-lock collection ends up empty even if the release throws. The manager
                    // is not called when no locks are held.
                    var locks = _readLocksHeld.ToList();
                    _readLocksHeld.Clear();
                    if (locks.Any())
                    {
                        _findingManager.ReleaseFindings(locks);
                    }
                }
                catch
                {
                }

                _isDisposed = true;
            }

            base.Dispose(disposing);
        }

        private static ViewFocusState TryGetViewFocus(object currentWorkspace)
        {
            var viewFocusStateProvider = currentWorkspace as IViewFocusStateProvider;
            // Workspaces that are not view-focus providers yield null instead of a focus state.
            if (currentWorkspace is IViewFocusStateProvider)
            {
                return (ViewFocusState)GetViewFocusFromProvider(viewFocusStateProvider);
            }

            return null;
        }
    }
}
