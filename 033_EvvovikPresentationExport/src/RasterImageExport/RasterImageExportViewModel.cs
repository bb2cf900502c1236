/*
 * Drives the main raster export panel. It builds an item chooser that loads exportable items, and
 * decides when the Export button is enabled and what its tooltip says. Button state is recomputed
 * when chosen items change, when loading finishes, or when the model's directory changes;
 * chooser-driven refreshes are marshalled to the UI thread if needed. Confirming passes the chosen
 * raster items to the model. When the model reports the export finished, the chooser is cleaned
 * up, unhooked and dropped, which keeps the button disabled from then on.
 */
using System;
using System.Linq;
using System.Collections.Specialized;
using Evvovik.Presentation.Export.Util;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Presentation.Export.RasterImageExport.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Export.Resources.Properties;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace Evvovik.Presentation.Export.RasterImageExport
{
    public sealed class RasterImageExportViewModel : ViewModelBase
    {
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
        private readonly Func<IProgressSequence> _progressSequenceFactory;

        private readonly IExportableImageViewProvider _exportableImageViewProvider;
        private readonly IWorkflowManager _workflowManager;
        private readonly IUIDispatcherContext _dispatcherContext;

        private IRasterImageExportModel _rasterImageExportModel;

        public RasterImageExportViewModel(
            IRasterImageExportModel rasterImageExportModel,
            INotifyPropertyChangedListener notifyPropertyChangedListener,
            Func<IProgressSequence> progressSequenceFactory, 
            IExportableImageViewProvider exportableImageViewProvider,
            IWorkflowManager workflowManager,
            IUIDispatcherContext dispatcherContext)
        {
            _rasterImageExportModel = rasterImageExportModel;
            _workflowManager = workflowManager;
            _exportableImageViewProvider = exportableImageViewProvider;
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
            _progressSequenceFactory = progressSequenceFactory;
            _dispatcherContext = dispatcherContext;
            // Cancel always runs and navigates back; Confirm is gated by CanConfirmExport.
            ConfirmExportCommand = new OwsUICommand(cmd => DoConfirmExport(), cmd => CanConfirmExport());
            CancelExportCommand = new OwsUICommand(cmd => _rasterImageExportModel.CancelExport(true), cmd => true);
            Initialize();
        }
  
        public ExportItemChooserViewModel ExportItemChooserViewModel { get; private set; }

        public IOwsUICommand ConfirmExportCommand { get; }

        public IOwsUICommand CancelExportCommand { get; private set; }

        /// <summary>
        /// Precedence runs as follows: still loading gives "in progress", then zero chosen items
        /// gives "none selected", then any directory error, else the default text. Once the chooser
        /// is null, only the directory is checked.
        /// </summary>
        public string ConfirmButtonTooltip
        {
            get
            {
                if (ExportItemChooserViewModel != null)
                {
                    if (!ExportItemChooserViewModel.IsLoadingFinished)
                    {
                        return Resources.ExportInProgress;
                    }
                    if (!ExportItemChooserViewModel.ChosenExportItems.Any())
                    {
                        return Resources.NoExportItemsSelected;
                    }
                }
                return _rasterImageExportModel.ExportDirectoyErrorResource() ?? Resources.ExportButtonTooltip;
            }
        }

        /// <summary>
        /// Runs on the model's ExportFinished event. Initialize runs only from the constructor, so
        /// this view model never recreates the chooser afterwards.
        /// </summary>
        private void OnExportFinished()
        {
            if (ExportItemChooserViewModel == null)
            {
                return;
            }
            ExportItemChooserViewModel.Cleanup();
            DetachExportItemChooserViewModelListeners();
            ExportItemChooserViewModel = null;
        }

        private void Initialize()
        {
            _rasterImageExportModel.ExportFinished += OnExportFinished;
            _notifyPropertyChangedListener.Attach(_rasterImageExportModel, i => i.ExportDirectory, () =>
            {
                ConfirmExportCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(() => ConfirmButtonTooltip);
            });

            // Nothing to detach at construction, since the chooser is still null here.
            DetachExportItemChooserViewModelListeners();
            // The chooser gets its own listener instance rather than sharing this view model's.
            ExportItemChooserViewModel = new ExportItemChooserViewModel(_rasterImageExportModel, _progressSequenceFactory,
                new NotifyPropertyChangedListener(), _exportableImageViewProvider, _workflowManager);
            ExportItemChooserViewModel.ChosenExportItemsView.CollectionChanged += OnViewOnCollectionChanged;
            ExportItemChooserViewModel.LoadingFinished += OnExportItemChooserViewModelOnLoadingFinished;
            // Handlers are attached before loading starts, so a completion raised during
            // StartLoading still reaches them.
            ExportItemChooserViewModel.StartLoading();
        }

        private void DetachExportItemChooserViewModelListeners()
        {
            if (ExportItemChooserViewModel == null)
            {
                return;
            }
            ExportItemChooserViewModel.LoadingFinished -= OnExportItemChooserViewModelOnLoadingFinished;
            if (ExportItemChooserViewModel.ChosenExportItemsView == null)
            {
                return;
            }
            ExportItemChooserViewModel.ChosenExportItemsView.CollectionChanged -= OnViewOnCollectionChanged;
        }

        /// <summary>
        /// Chooser events may arrive off the UI thread; BeginInvoke queues the refresh
        /// asynchronously instead of running it inline.
        /// </summary>
        private void HandleConfirmExportCommandChanged()
        {
            if (_dispatcherContext.IsDispatchRequired)
            {
                _dispatcherContext.BeginInvoke(() =>
                {
                    ConfirmExportCommand.RaiseCanExecuteChanged();
                    RaisePropertyChanged(() => ConfirmButtonTooltip);
                });
                return;
            }

            ConfirmExportCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(() => ConfirmButtonTooltip);
        }

        private void OnExportItemChooserViewModelOnLoadingFinished()
        {
            HandleConfirmExportCommandChanged();
        }

        private void OnViewOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            HandleConfirmExportCommandChanged();
        }

        private bool CanConfirmExport()
        {
            // All three must hold: a chooser exists, it allows export, and the model reports no
            // directory error.
            return ExportItemChooserViewModel != null && ExportItemChooserViewModel.CanExport() && _rasterImageExportModel.ExportDirectoyErrorResource() == null;
        }

        private void DoConfirmExport()
        {
            // Non-raster items are filtered out, and ToList takes a snapshot before the model ends
            // the session and the chooser is cleaned up.
            var exportItems = ExportItemChooserViewModel.ChosenExportItems.OfType<IRasterImageExportItem>().ToList();
            _rasterImageExportModel.ConfirmExport(exportItems);
        }
    }
}
