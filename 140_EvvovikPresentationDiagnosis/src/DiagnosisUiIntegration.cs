/*
 * Shows or hides the diagnosis panel as workspaces change, and keeps the diagnosis model pointed
 * at the media item that is currently open. AdaptEventsToDiagnosis sets up four event
 * subscriptions. Workspace changes go to UpdatePanelVisibility on the UI thread. Changes of the
 * current frame, media workspace or session all go to one generic handler, which re-reads the
 * session chain. The panel view is created lazily, shared through _view under _lock, and
 * registered or unregistered with the layout manager; it is disposed only when the panel is hidden
 * while no patient is registered.
 */
using System;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents;
using VelnoLin.Business.MediaManagement.Contracts.Events.SessionEvents;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using static VelnoLin.Shell.Contracts.Layout.LayoutEvents;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Presentation.Diagnosis.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;

namespace Evvovik.Presentation.Diagnosis
{
    public sealed class DiagnosisUiIntegration
    {
        /// <summary>
        /// Guards reads and writes of _view; the layout-manager calls and the disposal run outside
        /// it.
        /// </summary>
        private readonly object _lock;
        private readonly IDiagnosisModel _diagnosisModel;
        private readonly ILayoutManager _layoutManager;
        private readonly IPatientRegistrationManager _patientRegistrationManager;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly IMediaSessionManager _mediaSessionManager;
        
        /// <summary>
        /// The lazily created panel view, reused across workspace switches until it is released on
        /// a hide with no registered patient.
        /// </summary>
        private LayoutableView? _view = null;
        /// <summary>
        /// Records whether the panel is registered, so repeated workspace events with the same
        /// support status change nothing.
        /// </summary>
        private bool _isCurrentlyVisible = false;

        public DiagnosisUiIntegration(
            IOwsEventAggregator eventAggregator,
            IMediaSessionManager mediaSessionManager,
            ILayoutManager layoutManager,
            IPatientRegistrationManager patientRegistrationManager,
            IDiagnosisModel diagnosisModel)
        {
            _lock = new object();
            _patientRegistrationManager = patientRegistrationManager;
            _layoutManager = layoutManager;
            _eventAggregator = eventAggregator;
            _diagnosisModel = diagnosisModel;
            _mediaSessionManager = mediaSessionManager;
        }

        /// <summary>
        /// Until this runs, neither the panel nor the model follows any event; Module.OnStartUp
        /// calls it after the container registrations.
        /// </summary>
        public void AdaptEventsToDiagnosis()
        {
            _eventAggregator.GetEvent<WorkspaceChangedEvent>()
                .Subscribe(UpdatePanelVisibility, OwsThreadOption.UIThread);

            // The three media events share one handler because it ignores the payload and rebuilds
            // the current item from the session manager.
            _eventAggregator.GetEvent<CurrentMediaFrameChangedEvent>()
                .Subscribe(UpdateCurrentMediaBaseModel, OwsThreadOption.PublisherThread, true);

            _eventAggregator.GetEvent<CurrentMediaWorkspaceChangedEvent>()
                .Subscribe(UpdateCurrentMediaBaseModel, OwsThreadOption.PublisherThread, true);

            _eventAggregator.GetEvent<VelnoLin.Business.MediaManagement.Contracts.Events.SessionEvents.SessionEvents.CurrentMediaSessionChangedEvent>()
                .Subscribe(UpdateCurrentMediaBaseModel, OwsThreadOption.PublisherThread, true);
        }

        private void UpdatePanelVisibility(LayoutableView layoutableView)
        {
            // Events for the placeholder workspace leave the panel as it is instead of hiding it.
            if (layoutableView.Description == "EmptyWorkspace")
                return;

            var isThisWorkspaceDiagnosisSupportive = layoutableView.View is IViewSupportsDiagnosis;

            // Nothing to do when the panel is already in the wanted state; for example, moving
            // between two supportive workspaces keeps it registered.
            if (_isCurrentlyVisible == isThisWorkspaceDiagnosisSupportive)
                return;

            if (!isThisWorkspaceDiagnosisSupportive)
            {
                var releaseView = false;
                LayoutableView? view;

                lock (_lock)
                {
                    view = _view;

                    // While a patient is registered the view stays in _view for reuse; only
                    // without one is it detached here and disposed below.
                    if (_patientRegistrationManager.RegisteredPatient is null)
                    {
                        releaseView = true;
                        _view = null;
                    }
                }

                if (view is not null)
                {
                    var viewModel =
                        (view.View as IDiagnosisView)?.ViewModel;

                    // Commits the current item while the view model is still reachable, before the
                    // view leaves the layout.
                    viewModel?.CommitCurrentItem();

                    _layoutManager.TryUnregisterView(view);

                    // Only a view model detached from _view is disposed; a kept view keeps its
                    // view model for the next time the panel is shown.
                    if (releaseView && viewModel is IDisposable disposable)
                        disposable.Dispose();
                }

                _isCurrentlyVisible = isThisWorkspaceDiagnosisSupportive;
                return;
            }

            LayoutableView? viewToRegister;

            lock (_lock)
            {
                // On the first show, or the first show after a release, this builds a new view in
                // the persisted session context around the shared model.
                if (_view is null)
                {
                    _view = _layoutManager.CreateLayoutableView<IDiagnosisView, IDiagnosisViewModel, IDiagnosisModel>(
                        DefaultContexts.PersistedSessionContext, _diagnosisModel);
                }

                viewToRegister = _view;
            }

            // Registration runs outside the lock; the captured reference is used even if another
            // call changes _view meanwhile.
            _layoutManager.TryRegisterView(viewToRegister);
            _isCurrentlyVisible = isThisWorkspaceDiagnosisSupportive;
        }

        private void UpdateCurrentMediaBaseModel<T>(T eventData)
        {
            _diagnosisModel.CurrentMediaBaseModel = TryCollectCurrentMediaBaseModelFromSession();
        }

        /// <summary>
        /// Walks session, media workspace, frame and media root, and returns null at the first
        /// missing link; for example, a session with no current workspace yields null, which clears
        /// the model's current item.
        /// </summary>
        private IMediaBaseModel TryCollectCurrentMediaBaseModelFromSession()
        {
            var currentMediaSession = _mediaSessionManager.CurrentMediaSession;
            if (currentMediaSession is null) return default;

            var currentMediaWorkspace = currentMediaSession.CurrentMediaWorkspace;
            if (currentMediaWorkspace is null) return default;

            var currentMediaFrame = currentMediaWorkspace.CurrentMediaFrame;
            if (currentMediaFrame is null) return default;

            var currentMediaBaseModel = (IMediaBaseModel?)currentMediaFrame.MediaRoot;
            if (currentMediaBaseModel is null) return default;

            return currentMediaBaseModel;
        }
    }
}
