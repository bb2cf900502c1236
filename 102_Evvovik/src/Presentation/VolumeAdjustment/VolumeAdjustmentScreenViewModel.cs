/*
 * View model for a screen that holds two child view models, a panorama curve editor and a tilt
 * head, and exposes them with a tab index and confirm and cancel commands. Both commands dispose
 * of the two children first and then pass the outcome to the model through OnConfirmCommand or
 * OnCancelCommand, so Model has to be set before either runs. A change of the registered patient
 * goes down the same cancel path as the button. OnTabSelectionChanged reads the current tab index
 * and has the model switch the toolbar.
 */
using System;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Debugging;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.VolumeAdjustment;
using System.Windows;
using System.Windows.Input;

namespace Evvovik.Presentation.VolumeAdjustment
{
    /// <summary>
    /// ViewModel als Datenschicht.
    /// </summary>
    public class VolumeAdjustmentScreenViewModel : NotifyPropertyChangedBase
    {
        #region Members

        private readonly IOwsUICommand _confirmCommand;

        private readonly IOwsUICommand _cancelCommand;

        /// <summary>
        /// Stays null until assigned through the Model property; OnTabSelectionChanged returns
        /// early in that case, while confirm and cancel call into it without a check.
        /// </summary>
        private VolumeAdjustmentScreenModel _model;

        /// <summary>
        /// Backing field for CurrentTabIndex; OnTabSelectionChanged reads it to choose the toolbar,
        /// so the value last set through the property decides the result.
        /// </summary>
        private int _currentTabIndex;

        private readonly PanoramaCurveEditorViewModel _panoramaCurveEditorViewModel;

        private readonly TiltHeadViewModel _tiltHeadViewModel;
        #endregion

        #region Constructors

        public VolumeAdjustmentScreenViewModel(PanoramaCurveEditorViewModel panoramaCurveEditorViewModel, TiltHeadViewModel tiltHeadViewModel, IOwsEventAggregator eventAggregator)
        {
            _panoramaCurveEditorViewModel = panoramaCurveEditorViewModel;
            _tiltHeadViewModel = tiltHeadViewModel;
            // The casts to Action<object> pick the overloads that take the command parameter;
            // those ignore it and forward to the parameterless handlers, which the patient event
            // also uses.
            _confirmCommand = new OwsUICommand((Action<object>)ExecuteConfirmCommand);
            _cancelCommand = new OwsUICommand((Action<object>)ExecuteCancelCommand);
            // A change of the registered patient ends the adjustment as a cancel, so the layout and
            // the workflow are given back.
            eventAggregator.GetEvent<PatientRegistrationChangedEvent>().Subscribe(_ => ExecuteCancelCommand(), OwsThreadOption.UIThread);

            // Registration for debugging happens only at runtime, not when the designer builds the
            // view model.
            if (!DesignTime.IsInDesignMode)
            {
                this.RegisterForDebug(string.Empty, true);
            }
        }

        #endregion

        #region Properties

        public PanoramaCurveEditorViewModel PanoramaCurveEditorViewModel
        {
            get { return _panoramaCurveEditorViewModel; }
        }

        public TiltHeadViewModel TiltHeadViewModel
        {
            get { return _tiltHeadViewModel; }
        }

        public int CurrentTabIndex
        {
            get { return _currentTabIndex; }
            set
            {
                CompareSetRaiseProperty(ref _currentTabIndex, value, () => CurrentTabIndex);
            }
        }
        /// <summary>
        /// Command für den Button Cancel
        /// </summary>
        public ICommand CancelCommand
        {
            get { return _cancelCommand; }
        }
        /// <summary>
        /// Command für den Button OK
        /// </summary>
        public ICommand ConfirmCommand
        {
            get { return _confirmCommand; }
        }

        /// <summary>
        /// Zugriffspunkt für das Model
        /// </summary>
        public VolumeAdjustmentScreenModel Model
        {
            get { return _model; }
            set
            {
                CompareSetRaiseProperty(ref _model, value, () => Model);
            }
        }

        #endregion

        /// <summary>
        /// Wird statet wenn sich der CurrentTabIndex ändert und setzt die entsprechende Toolbar
        /// </summary>
        public void OnTabSelectionChanged()
        {
            if (Model == null)
                return;

            // Index 0 calls ShowToolbarForTilthead; index 1, or any other value including
            // negatives, takes the else branch and calls HideToolbarForPanoramaCurve.
            if (_currentTabIndex == 0)
                Model.ShowToolbarForTilthead();
            else
                Model.HideToolbarForPanoramaCurve();
        }

        /// <summary>
        /// Bestätigung beim Beenden drucken
        /// </summary>
        private void ExecuteConfirmCommand()
        {
            // The children are disposed before the model is told, the same order the cancel path
            // uses, so both ways out of the screen release them before the model acts.
            this.PanoramaCurveEditorViewModel.Dispose();
            TiltHeadViewModel.Dispose();

            Model.OnConfirmCommand();
        }

        /// <summary>
        /// Abbruch beim Beenden drucken
        /// </summary>
        private void ExecuteCancelCommand()
        {
            this.PanoramaCurveEditorViewModel.Dispose();
            TiltHeadViewModel.Dispose();

            // Also reached on a patient registration change, which the constructor subscribes on
            // the UI thread, so this runs on the UI thread either way.
            Model.OnCancelCommand();
        }

        /// <summary>
        /// Command handler.
        /// </summary>
        /// <param name="x"></param>
        private void ExecuteCancelCommand(object x)
        {
            // The command parameter is not used; only the cancel outcome matters.
            ExecuteCancelCommand();
        }

        /// <summary>
        /// Command handler.
        /// </summary>
        /// <param name="x"></param>
        private void ExecuteConfirmCommand(object x)
        {
            ExecuteConfirmCommand();
        }

        private void tabControl_SelectionChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(CurrentTabIndex))
            {
                var x = CurrentTabIndex;
            }
        }
    }
}
