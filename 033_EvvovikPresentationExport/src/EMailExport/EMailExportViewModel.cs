/*
 * Backs the e-mail export content view: it exposes the item chooser, the confirm and cancel
 * commands, and the confirm button's tooltip. Assigning Model builds a new
 * ExportItemChooserViewModel for that model, moves the two event subscriptions from the old
 * chooser to the new one, and starts loading. When loading finishes or the chosen items change,
 * the confirm command's can-execute state and the tooltip are raised again, on the UI thread.
 * Model has to be set before the commands or the tooltip are evaluated, since they read the
 * chooser that only the Model setter creates.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Presentation.Export.EMailExport.Contracts;
using Evvovik.Presentation.Export.Util;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Export.Resources.Properties;

namespace Evvovik.Presentation.Export.EMailExport
{
    public sealed class EMailExportViewModel : ViewModelBase, IEMailExportViewModel
    {
        #region private fields

        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
        private readonly Func<IProgressSequence> _progressSequenceFactory;
        private readonly IExportableImageViewProvider _exportableImageViewProvider;
        private readonly IWorkflowManager _workflowManager;
        /// <summary>
        /// Not readonly, because it is replaced through the Model setter, and each replacement
        /// rebuilds the chooser.
        /// </summary>
        private IEMailExportModel _model;
        private readonly IUIDispatcherContext _dispatcherContext;

        #endregion

        #region constructor(s)

        public EMailExportViewModel(INotifyPropertyChangedListener notifyPropertyChangedListener,
            Func<IProgressSequence> progressSequenceFactory,
            IExportableImageViewProvider exportableImageViewProvider,
            IWorkflowManager workflowManager, 
            IUIDispatcherContext dispatcherContext)
        {
            _workflowManager = workflowManager;
            _exportableImageViewProvider = exportableImageViewProvider;
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
            _progressSequenceFactory = progressSequenceFactory;
            _dispatcherContext = dispatcherContext;

            // Only chosen items that are raster image items are exported, since OfType skips the
            // others; the command is enabled only when the current chooser reports CanExport.
            ConfirmExportCommand = new OwsUICommand((cmd) =>
                {
                    Model.PerformExport(ExportItemChooserViewModel.ChosenExportItems.OfType<IRasterImageExportItem>().ToList());
                }, cmd => ExportItemChooserViewModel.CanExport());

            // Always enabled; passing true makes ending the interaction navigate back.
            CancelExportCommand = new OwsUICommand((cmd) =>
                {
                    Model.CancelExport(true);
                }, cmd => true);
        }
        #endregion

        #region public properties

        public ExportItemChooserViewModel ExportItemChooserViewModel { get; private set; }

        /// <summary>
        /// Built once in the constructor; its can-execute check always reads whichever chooser is
        /// current.
        /// </summary>
        public IOwsUICommand ConfirmExportCommand { get; }

        public IOwsUICommand CancelExportCommand { get; private set; }

        public string ConfirmButtonTooltip
        {
            get
            {
                // While the chooser is still loading, the in-progress text takes precedence over
                // the selection; after loading, an empty selection shows the no-items text.
                if (!ExportItemChooserViewModel.IsLoadingFinished)
                {
                    return Resources.ExportInProgress;
                }

                return !ExportItemChooserViewModel.ChosenExportItems.Any()
                    ? Resources.NoExportItemsSelected
                    : Resources.ExportButtonTooltip;
            }
        }

        public IEMailExportModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                _model = value;
                // Assigning the same model again still builds a new chooser and restarts loading,
                // because there is no equality check.
                OnModelChanged();
            }
        }

        #endregion

        #region private methods
        private void OnModelChanged()
        {
            // Unsubscribing first stops the old chooser from raising updates into this view model
            // after it has been replaced.
            DetachExportItemChooserViewModelListeners();
            ExportItemChooserViewModel = new ExportItemChooserViewModel(_model, _progressSequenceFactory, _notifyPropertyChangedListener, _exportableImageViewProvider, _workflowManager);
            ExportItemChooserViewModel.ChosenExportItemsView.CollectionChanged += OnViewOnCollectionChanged;
            ExportItemChooserViewModel.LoadingFinished += OnExportItemChooserViewModelOnLoadingFinished;
            // Loading starts only after both handlers are attached, so a finish raised during
            // StartLoading still reaches this view model.
            ExportItemChooserViewModel.StartLoading();
        }

        private void DetachExportItemChooserViewModelListeners()
        {
            if (ExportItemChooserViewModel == null)
            {
                return;
            }

            ExportItemChooserViewModel.LoadingFinished -= OnExportItemChooserViewModelOnLoadingFinished;
            // The collection handler is removed only if the view still exists, while the
            // LoadingFinished handler is removed regardless.
            if (ExportItemChooserViewModel.ChosenExportItemsView != null)
            {
                ExportItemChooserViewModel.ChosenExportItemsView.CollectionChanged -= OnViewOnCollectionChanged;
            }
        }

        private void HandleConfirmExportCommandChanged()
        {
            // Loading events may arrive off the UI thread, and the command state and tooltip
            // binding are updated on it, so in that case the work is queued to the dispatcher
            // without waiting.
            if (_dispatcherContext.IsDispatchRequired)
            {
                _dispatcherContext.BeginInvoke(() =>
                {
                    ConfirmExportCommand.RaiseCanExecuteChanged();
                    RaisePropertyChanged(() => ConfirmButtonTooltip);
                });
            }
            else
            {
                ConfirmExportCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(() => ConfirmButtonTooltip);
            }
        }

        private void OnExportItemChooserViewModelOnLoadingFinished()
        {
            HandleConfirmExportCommandChanged();
        }

        private void OnViewOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            HandleConfirmExportCommandChanged();
        }
        #endregion
    }
}
