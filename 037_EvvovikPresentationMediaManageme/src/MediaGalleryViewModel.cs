/*
 * Lets the user move media selected in a timeline into the current workspace view. It also keeps
 * the Enter key from ending the examination workflow step when Enter should run that import. The
 * constructor registers CanTerminateExaminationWorkflowStep as a termination interruptor. When a
 * main window exists, it also hooks that window's key events, which track whether a plain Enter is
 * held. The import command turns the timeline selection into media summaries, passes them to
 * Model.DisplayMedia, then requests a selection reset. Its CanExecute is re-raised on every
 * selection change. Odontogram region collections are exposed for binding, and the selected ones
 * are kept in sync with the timeline filter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using Evvovik.Business.MediaManagement.Contracts;
using Evvovik.Presentation.MediaManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;
using VelnoLin.Fundamentals.UI.Controls.Odontogram.Model;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Business.MediaManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.Contracts.MediaTimeline;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.EventArguments;
using Evvovik.Exposure.Client;

namespace Evvovik.Presentation.MediaManagement
{
    public class MediaGalleryViewModel : MediaCatalogViewModelBase<IMediaGalleryModel>, IMediaGalleryViewModel
    {
        private readonly ILayoutManager _layoutManager;
        private readonly IOwsUICommand _mediaImportCommand;
        private bool _isKeyBoardFocused;
        private readonly IWorkflowStepTerminationInterruptor<ExaminationWorkflowStep> _interruptor;
        /// <summary>
        /// Holds the same delegate instance that was passed to RegisterInterruptor for as long as
        /// this view model lives.
        /// </summary>
        private readonly Func<bool> _interruptorMethode;
        /// <summary>
        /// True only between a plain Return key-down and the next key-up, and reset on every focus
        /// change.
        /// </summary>
        private bool _lastKeyWasEnter;
        /// <summary>
        /// Stays null when no main window existed at construction time.
        /// </summary>
        private OdontogramHelper _odontogramHelper;
        private readonly ObservableCollection<OdontogramAnatomicRegion> _mixedDentionRegions =
            new ObservableCollection<OdontogramAnatomicRegion>(OdontogramAnatomicReagionFactory.Create(true));
        private readonly ObservableCollection<OdontogramAnatomicRegion> _permanentDentionRegion =
            new ObservableCollection<OdontogramAnatomicRegion>(OdontogramAnatomicReagionFactory.Create(false));

        private readonly ObservableCollection<OdontogramAnatomicRegion> _selectedRegions =
            new ObservableCollection<OdontogramAnatomicRegion>();

        public MediaGalleryViewModel(ILayoutManager layoutManager, IOwsEventAggregator eventAggregator,
            IMediaSummaryContainerBuilder mediaSummaryContainerBuilder, TimelineViewModel timelineViewModel,
            IWorkflowStepTerminationInterruptor<ExaminationWorkflowStep> interruptor, IUIDispatcherContext dispatcherContext)
            : base(eventAggregator, mediaSummaryContainerBuilder, timelineViewModel, dispatcherContext)
        {
            _interruptor = interruptor;
            _layoutManager = layoutManager;

            _interruptorMethode = CanTerminateExaminationWorkflowStep;
            _interruptor.RegisterInterruptor(_interruptorMethode);

            _mediaImportCommand = new OwsUICommand(o => ExecuteImportCommand(), o => CanExecuteImportCommand());
            // Without a main window, no key hooks or odontogram sync are set up, so
            // _lastKeyWasEnter never becomes true.
            if (Application.Current?.MainWindow != null)
            {
                Application.Current.MainWindow.PreviewKeyDown += HandleMainWindowPreviewKeyDown;
                Application.Current.MainWindow.KeyUp += HandleMainWindowKeyUp;
                _odontogramHelper = new OdontogramHelper(_selectedRegions, TimelineViewModel.TimelineMediaViewModel.Filter, dispatcherContext);
                _odontogramHelper.StartSync();
            }
        }

        public bool IsKeyBoardFocused
        {
            get { return _isKeyBoardFocused; }
            set
            {
                CompareSetRaiseProperty(ref _isKeyBoardFocused, value, () => IsKeyBoardFocused);
                // Runs on every set, even when the value did not change, so each assignment clears
                // the Enter flag.
                HandleKeyBoardFocusChanged();
            }
        }

        public ObservableCollection<OdontogramAnatomicRegion> MixedDentionRegions => _mixedDentionRegions;

        public ObservableCollection<OdontogramAnatomicRegion> PermanentDentionRegion => _permanentDentionRegion;

        public ObservableCollection<OdontogramAnatomicRegion> SelectedRegions => _selectedRegions;

        public IOwsUICommand MediaImportCommand
        {
            get
            {
                return _mediaImportCommand;
            }
        }

        public override void MediaRegister(object sender, OwsValueEventArgs<IMediaSummaryContainer> args)
        {
            // A null value is ignored. Otherwise the single container is wrapped in a one-item
            // list, because DisplayMedia takes a collection.
            if (args.Value == null)
                return;
            var selected=new List<IMediaSummaryContainer>() {args.Value};
            Model.DisplayMedia(selected);
        }

        internal override void OnSelectedItemsChanged()
        {
            base.OnSelectedItemsChanged();
            // CanExecuteImportCommand depends on the timeline selection, so bound controls must
            // re-query the command after each change.
            _mediaImportCommand.RaiseCanExecuteChanged();
        }

        private void HandleKeyBoardFocusChanged()
        {
            _lastKeyWasEnter = false;
            // Only a MediaGalleryModel stores the focus state, and
            // CanTerminateExaminationWorkflowStep reads it back from there.
            if (Model is MediaGalleryModel model)
                model.IsFocusWithin = IsKeyBoardFocused;
        }

        private void HandleMainWindowKeyUp(object sender, KeyEventArgs e)
        {
            _lastKeyWasEnter = false;
        }

        private void HandleMainWindowPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter combined with a system key such as Alt does not count.
            _lastKeyWasEnter = e.Key == Key.Return && e.SystemKey == Key.None;
        }

        private bool CanTerminateExaminationWorkflowStep()
        {
            var model = Model as MediaGalleryModel;
            // Example: focus is inside the gallery, Enter is down and import is possible, so all
            // three negations are false and termination is refused. Enter then imports instead of
            // closing the step. If any one condition fails, termination is allowed. A model that
            // is not a MediaGalleryModel always refuses.
            return model != null && (!model.IsFocusWithin || !_lastKeyWasEnter || !CanExecuteImportCommand());
        }

        private void ExecuteImportCommand()
        {
			// In patient-session mode the command does nothing, matching CanExecuteImportCommand,
			// which returns false in the same case.
			if (TimelineViewModel.ShowsPatientSessions)
				return; 

            // Every selected timeline item must be a TimelineMediaItemViewModel for this cast and
            // conversion.
            var selectedItems = TimelineViewModel.Current.SelectedItems.Select(i=>((TimelineMediaItemViewModel)i).ToMediaSummary()).ToList();
            Model.DisplayMedia(selectedItems);
            OnResetSelectionRequired();
        }

        private bool CanExecuteImportCommand()
        {
			if (TimelineViewModel.ShowsPatientSessions)
				return false;

            // Both the model and the active workspace view must accept the media. Because of &&,
            // the workspace is only asked when CanDisplayMedia is true.
            return Model.CanDisplayMedia() && TimelineHasSelectedItemsSupportedByDataTarget();
        }

        private bool TimelineHasSelectedItemsSupportedByDataTarget()
        {
            // An empty selection yields false without consulting the workspace.
            if (TimelineViewModel != null && TimelineViewModel.Current.SelectedItems.Count>0)
            {
                var selectedItems = TimelineViewModel.Current.SelectedItems.Select(i=>((TimelineMediaItemViewModel)i).ToMediaSummary()).ToList();
                // The current workspace view must implement IDataTarget of media summaries, and it
                // decides whether this exact set can be added.
                return ((IDataTarget<IMediaSummaryContainer>)_layoutManager.CurrentWorkspace.View).CanAdd(selectedItems);
            }
            return false;
        }

    }
}
