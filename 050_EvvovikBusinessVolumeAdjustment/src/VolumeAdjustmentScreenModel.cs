/*
 * Runs one volume adjustment session. The constructor builds a panorama curve editor model and a
 * tilt head model for the volume, blocks workflow phase changes, takes the tilt-head bottom panel
 * out of the layout and listens for workspace changes. The user switches between the tilt head and
 * panorama curve views and then confirms or cancels. Either way ends in ResetView, which removes
 * the adjustment screens, drops both event subscriptions, restores the earlier workspace and
 * bottom panel, and enables the workflow again. Leaving the screen by another route also triggers
 * ResetView, but without restoring the earlier workspace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Tools.Extensions.Debugging;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.VolumeAdjustment.Contracts;
using Evvovik.Presentation.VolumeAdjustment.Contracts;
using Evvovik.Presentation.VolumeAdjustment.Contracts.ToolBar;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Quatato.Visualization;

// ReSharper disable once CheckNamespace
namespace Evvovik.Business.VolumeAdjustment
{
    internal class VolumeAdjustmentScreenModel : NotifyPropertyChangedBase, IVolumeAdjustmentScreenModel
    {
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly ILayoutManager _layoutManager;
        private readonly LayoutableView _toolbarLayoutableView;
        /// <summary>
        /// ResetView sets this to null, and OnViewActivated treats null as a session that has
        /// already been reset.
        /// </summary>
        private IVolumeModel _volume;
        private ProcessingToken<PanoramaRegionEditorResult> _processingToken;
        /// <summary>
        /// Guards the toolbar view so that registering it and removing it each happen at most once
        /// in a row.
        /// </summary>
        private bool _toolbarLayoutableViewRegistred;
        /// <summary>
        /// The workspace that was active when the session started; ResetView registers it again
        /// unless it has been cleared first.
        /// </summary>
        private LayoutableView _restoreView;
        private IOwsSubscriptionToken _onViewActivatedToken;
        private IOwsSubscriptionToken _onViewRegisteredToken;
        private IWorkflowManager _workflowManager;
        private LayoutableView _bottomDockView;

        public VolumeAdjustmentScreenModel(ILoggerService loggerService, ILayoutManager layoutManager, IWorkflowManager workflowManager, IOwsCategorizedConfiguration configuration, ISidexisMediaFrameFactory mediaFrameFactory, IOwsEventAggregator eventAggregator, IVolumeModel volume, ProcessingToken<PanoramaRegionEditorResult> processingToken)
        {
            _eventAggregator = eventAggregator;
            _volume = volume;
            _processingToken = processingToken;
            _layoutManager = layoutManager;
            _workflowManager = workflowManager;
            _restoreView = _layoutManager?.CurrentWorkspace;
            // Both layout events call the same handler on the UI thread.
            _onViewActivatedToken = _eventAggregator.GetEvent<LayoutEvents.WorkspaceChangedEvent>().Subscribe(OnViewActivated, OwsThreadOption.UIThread);
            // Each subscription keeps its own token so both can be unsubscribed later.
            _onViewRegisteredToken = _eventAggregator.GetEvent<LayoutEvents.ViewRegisteredEvent>().Subscribe(OnViewActivated, OwsThreadOption.UIThread);
            var highPerformance = PresentationConfiguration.HighPerformance;
            PanoramaCurveEditorModel = new PanoramaCurveEditorModel(mediaFrameFactory, volume, configuration, loggerService.GetLogger(typeof(PanoramaCurveEditorModel)), highPerformance);
            TiltHeadModel = new TiltHeadModel(mediaFrameFactory, volume, highPerformance);
            
            // Toolbar view bound to the tilt head model; only SwitchToTiltHead registers it.
            _toolbarLayoutableView = _layoutManager.CreateLayoutableView<IVolumeAdjustmentToolbarView, IVolumeAdjustmentToolbarViewModel, ITiltHeadModel>(ContextCategories.ToolBar, TiltHeadModel);

            if (!DesignTime.IsInDesignMode)
            {
                this.RegisterForDebug();
            }

            // Only the first bottom panel of that category is taken out, and it is kept for
            // ResetView to put back.
            _bottomDockView = _layoutManager.GetRegisteredViewsByCategory(ContextCategories.TiltHeadBottomPanel).FirstOrDefault();
            if (_bottomDockView != null)
            {
                _layoutManager.UnregisterView(_bottomDockView);
            }
            // The workflow stays disabled until ResetView enables it again, so it depends on the
            // session ending through confirm, cancel or a workspace change.
            DisablePhaseChange();
        }

        public IPanoramaCurveEditorModel PanoramaCurveEditorModel { get; }

        public ITiltHeadModel TiltHeadModel { get; }

        public void SwitchToTiltHead()
        {
            if (_toolbarLayoutableViewRegistred) return;

            _layoutManager.RegisterView(_toolbarLayoutableView);
            _toolbarLayoutableViewRegistred = true;
        }

        public void SwitchToPanoramaCurve()
        {
            // Copies the current tilt pose into both panorama frames before the toolbar, which
            // belongs to the tilt head view, is removed.
            PanoramaCurveEditorModel.MediaFramePanoramaModel.CustomVolumeViewTransformation = TiltHeadModel.TiltCorrection;
            PanoramaCurveEditorModel.MediaFrameVolumeAxialModel.CustomVolumeViewTransformation = TiltHeadModel.TiltCorrection;
            HideToolbar();
        }

        public void OnConfirmCommand()
        {
            // The result carries the effective panorama region and the inverse of the tilt pose.
            // Here the callback runs before ResetView, while on cancel it runs after.
            _processingToken?.OnSuccess.Invoke(new PanoramaRegionEditorResult(PanoramaCurveEditorModel.MediaFramePanoramaModel.EffectivePanoramaRegion, TiltHeadModel.TiltCorrection.Inverse()));
            ResetView();
            // With the token cleared, a later confirm or cancel reports nothing.
            _processingToken = null;
        }

        public void OnCancelCommand()
        {
            ResetView();
            _processingToken?.OnCancellation.Invoke();
            _processingToken = null;
        }

        private void OnViewActivated(LayoutableView obj)
        {
            // Ignored while the adjustment screen is the current workspace, or after the session
            // has been reset.
            if (_layoutManager.CurrentWorkspace.View is IVolumeAdjustmentScreenView || _volume == null) return;

            // Clearing the restore view keeps ResetView from replacing the workspace the user has
            // just moved to.
            _restoreView = null;
            ResetView();
        }

        private void ResetView()
        {
            // ToList snapshots the registered views first, so unregistering inside the loop does
            // not change the sequence being walked.
            IEnumerable<LayoutableView> viewableObjects = _layoutManager.GetRegisteredViewsByCategory(ContextCategories.Workspace).ToList().Where(layoutableView => layoutableView.View is IVolumeAdjustmentScreenView);
            foreach (var view in viewableObjects)
            {
                _layoutManager.UnregisterView(view);
            }
            
            _eventAggregator.GetEvent<LayoutEvents.WorkspaceChangedEvent>().Unsubscribe(_onViewActivatedToken as OwsSubscriptionToken);
            _onViewActivatedToken = null;
            _eventAggregator.GetEvent<LayoutEvents.ViewRegisteredEvent>().Unsubscribe(_onViewRegisteredToken as OwsSubscriptionToken);
            _onViewRegisteredToken = null;
            // Puts back the workspace recorded at construction, if there is one.
            _restoreView.InvokeOnInstanceIfNotNull(layoutableView => _layoutManager.RegisterView(layoutableView));
            _restoreView = null;
            _volume = null;
            
            HideToolbar();
            EnablePhaseChange();
            if (_bottomDockView != null)
            {
                _layoutManager.RegisterView(_bottomDockView);
                _bottomDockView = null;
            }
        }

        private void HideToolbar()
        {
            if (!_toolbarLayoutableViewRegistred) return;
            _layoutManager.TryUnregisterView(_toolbarLayoutableView);
            _toolbarLayoutableViewRegistred = false;
        }
        
        private void EnablePhaseChange()
        {
           _workflowManager.EnableWorkflow();
        }

        private void DisablePhaseChange()
        {
           _workflowManager.DisableWorkflow();
        }
    }
}
