/*
 * Runs a modal volume-adjustment screen. The constructor wraps the incoming volume in a
 * VolumeAdjustmentVolumeModel, which the panorama curve editor and the tilt-head model then share.
 * It remembers the current workspace, removes the bottom-dock view and disables workflow phase
 * changes. OnConfirmCommand or OnCancelCommand ends the session: ResetView undoes each of these
 * layout and workflow changes, and the processing token is told the outcome. Between those two
 * points, ShowToolbarForTilthead and HideToolbarForPanoramaCurve switch the tilt-head toolbar on
 * and off.
 */
using System.Linq;
using Evvovik.Presentation.VolumeAdjustment;
using Evvovik.Sidexis.Business.Common.Workflow;
using Evvovik.Quatato.Visualization;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Debugging;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Business.VolumeAdjustment
{
    public class VolumeAdjustmentScreenModel : NotifyPropertyChangedBase
    {
        private readonly ILayoutManager _layoutManager;
        private readonly LayoutableView _toolbarLayoutableView;
        private readonly IWorkflowManager _workflowManager;

        private VolumeAdjustmentVolumeModel _volume;
        /// <summary>
        /// Receives the outcome of the session and is set to null once the outcome has been
        /// reported.
        /// </summary>
        private ProcessingToken<IVolumeModel> _processingToken;

        /// <summary>
        /// Workspace that was current when the screen opened. ResetView registers it again and then
        /// clears it.
        /// </summary>
        private LayoutableView _restoreView;
        /// <summary>
        /// Bottom-dock view taken out while this screen is open. It is null when none was
        /// registered or after ResetView has put it back.
        /// </summary>
        private LayoutableView _bottomDockView;

        private readonly PanoramaCurveEditorModel _panoramaCurveEditorModel;
        private readonly TiltHeadModel _tiltHeadModel;

        public VolumeAdjustmentScreenModel(ILoggerService loggerService, ILayoutManager layoutManager, IWorkflowManager workflowManager, IOwsCategorizedConfiguration configuration, ISidexisMediaFrameFactory mediaFrameFactory, IVolumeModel volume, ProcessingToken<IVolumeModel> processingToken)
        {
            // Edits go to this wrapper, so the original volume is not changed while the screen is
            // open.
            _volume = new VolumeAdjustmentVolumeModel(volume);
            _processingToken = processingToken;
            _layoutManager = layoutManager;
            _workflowManager = workflowManager;

            _restoreView = _layoutManager.GetValueOrDefault(m => m.CurrentWorkspace);

            var highPerformance = PresentationConfiguration.HighPerformance;

            _panoramaCurveEditorModel = new PanoramaCurveEditorModel(mediaFrameFactory, _volume, configuration, loggerService.GetLogger(typeof(PanoramaCurveEditorModel)), highPerformance);
            // The tilt-head model must exist before the toolbar view model below reads
            // TiltHeadModel, which returns this field.
            _tiltHeadModel = new TiltHeadModel(mediaFrameFactory, _volume, highPerformance);

            var volumeAdjustmentToolbarView = new VolumeAdjustmentToolbarView(
                new VolumeAdjustmentToolbarViewModel(configuration)
                {
                    Model = TiltHeadModel
                });
            _toolbarLayoutableView = new LayoutableView(volumeAdjustmentToolbarView, ContextCategory.VolumeAdjustmentToolbar);

            if (!DesignTime.IsInDesignMode)
            {
                this.RegisterForDebug();
            }

            // Only the first bottom-dock view is taken out, so only that one view can be restored
            // later.
            _bottomDockView = _layoutManager.GetRegisteredViewsByCategory(ContextCategory.BottomDock).FirstOrDefault();
            if (_bottomDockView != null)
            {
                _layoutManager.UnregisterView(_bottomDockView);
            }

            // Phase changes stay blocked until ResetView runs after a confirm or a cancel.
            DisablePhaseChange();
        }

        public PanoramaCurveEditorModel PanoramaCurveEditorModel => _panoramaCurveEditorModel;
        public TiltHeadModel TiltHeadModel => _tiltHeadModel;

        public void ShowToolbarForTilthead()
        {
            // The toolbar is registered only if its Id is not already registered, so repeated
            // calls add it once.
            if (_layoutManager.GetRegisteredViewById(_toolbarLayoutableView.Id) != null)
            {
                return;
            }

            _layoutManager.RegisterView(_toolbarLayoutableView);
        }

        public void HideToolbarForPanoramaCurve()
        {
            HideToolbar();
        }

        public void OnConfirmCommand()
        {
            // OnSuccess has to run before ResetView, because ResetView sets _volume to null.
            _processingToken.OnSuccess(_volume);
            ResetView();
            _processingToken = null;
        }

        public void OnCancelCommand()
        {
            ResetView();
            if (_processingToken != null)
            {
                _processingToken.OnCancellation();
                _processingToken = null;
            }
        }

        private void ResetView()
        {
            // ToList takes a copy, so unregistering views inside the loop does not change the
            // collection being walked.
            foreach (var layoutableView in _layoutManager.GetRegisteredViewsByCategory(ContextCategory.Toolbar).ToList().Where(layoutableView => layoutableView.View is VolumeAdjustmentScreenView))
            {
                _layoutManager.UnregisterView(layoutableView);
            }
            // The workspace remembered in the constructor is registered again through RestoreView.
            _restoreView.InvokeOnInstanceIfNotNull(RestoreView);
            _restoreView = null;
            _volume = null;
            HideToolbar();
            EnablePhaseChange();
            if (_bottomDockView != null)
            {
                _layoutManager.RegisterView(_bottomDockView);
                // Clearing the field means the bottom-dock view is registered again only once.
                _bottomDockView = null;
            }
        }

        private void HideToolbar()
        {
            if (_layoutManager.GetRegisteredViewById(_toolbarLayoutableView.Id) == null)
            {
                return;
            }
            _layoutManager.UnregisterView(_toolbarLayoutableView);
        }

        private void EnablePhaseChange()
        {
            _workflowManager.EnableWorkflow();
        }

        private void DisablePhaseChange()
        {
            _workflowManager.DisableWorkflow();
        }

        private void RestoreView(LayoutableView layoutableView)
        {
            _layoutManager.RegisterView(layoutableView);
        }
    }
}
