using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Presentation.Common.Histogram;
using Evvovik.TransferFunctionEditor.Models;
using Evvovik.TransferFunctionEditor.Utility;
using Evvovik.TransferFunctionEditor.Views;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;

namespace Evvovik.TransferFunctionEditor.ViewModels
{
    /// <summary>
    /// View model of the transfer function editor: the list of presets, the selected one whose
    /// transfer function is edited and shown live on the editor's 3D frame, the volume's
    /// histogram, and the commands to save, copy, delete, apply or cancel.
    /// </summary>
    public class TransferFunctionEditorViewModel : NotifyPropertyChangedBase
    {
        private const double PresetPreviewWidth = 80;

        private readonly IUIDispatcherContext _dispatcherContext;
        private TransferFunctionPresetViewModel _selectedTransferFunction;
        private IMediaFrameViewModel _mediaFrameViewModel;

        public TransferFunctionEditorViewModel(TransferFunctionEditorModel model,
            IMediaFrameViewModelFactory mediaFrameViewModelFactory,
            IVolumeModel volume,
            IRenderService renderService,
            ISidexisMediaFrameFactory sidexisMediaFrameFactory,
            IUIDispatcherContext dispatcherContext)
        {
            Model = model ?? throw new ArgumentNullException(nameof(model));
            _dispatcherContext = dispatcherContext;

            Histogram = volume != null ? TransferFunctionUtility.CreateHistogram(volume) : new ObservableCollection<HistogramEntry>();

            TransferFunctionPresets = new ObservableCollection<TransferFunctionPresetViewModel>(
                Model.TransferFunctionEditorPresets.Select(preset => new TransferFunctionPresetViewModel(preset, PresetPreviewWidth)));

            if (Model.MediaFrameVolumeModel != null && mediaFrameViewModelFactory != null)
            {
                // The frame's view model is a UI object, so it is made on the UI thread.
                if (_dispatcherContext != null && _dispatcherContext.IsDispatchRequired)
                    _dispatcherContext.Invoke(() => _mediaFrameViewModel = mediaFrameViewModelFactory.CreateViewModel(Model.MediaFrameVolumeModel));
                else
                    _mediaFrameViewModel = mediaFrameViewModelFactory.CreateViewModel(Model.MediaFrameVolumeModel);
            }

            ApplyCommand = new OwsCommand(_ => Apply(), _ => SelectedTransferFunction != null && Model.MediaFrameVolumeModel != null);
            CancelCommand = new OwsCommand(_ => Model.Cancel());
            SavePresetCommand = new OwsCommand(_ => SavePreset(), _ => SelectedTransferFunction != null && !SelectedTransferFunction.IsImmutable);
            SavePresetAsCommand = new OwsCommand(_ => SavePresetAs(), _ => SelectedTransferFunction != null);
            DeletePresetCommand = new OwsCommand(_ => DeletePreset(), _ => SelectedTransferFunction != null && !SelectedTransferFunction.IsImmutable);

            // The preset the current transfer function came from is selected; if there is none,
            // the frame keeps showing the initial transfer function until a preset is chosen.
            Guid? initialId = Model.InitialTF?.Id;
            var initialPreset = TransferFunctionPresets.FirstOrDefault(p => p.Preset.Id == initialId || p.Preset.GhostId == initialId);
            if (initialPreset != null)
            {
                SelectedTransferFunction = initialPreset;
            }
            else if (Model.MediaFrameVolumeModel != null && Model.InitialTF != null)
            {
                Model.MediaFrameVolumeModel.TransferFunction = Model.InitialTF;
            }
        }

        public TransferFunctionEditorModel Model { get; }

        /// <summary>The element dialogs of the editor are owned by; set by the view.</summary>
        public FrameworkElement DialogRootElement { get; set; }

        public ObservableCollection<TransferFunctionPresetViewModel> TransferFunctionPresets { get; }

        public ObservableCollection<HistogramEntry> Histogram { get; }

        /// <summary>The view model of the 3D frame showing the edited transfer function.</summary>
        public IMediaFrameViewModel MediaFrameViewModel => _mediaFrameViewModel;

        /// <summary>
        /// The preset being edited. Selecting a preset (also the same one again after
        /// <see cref="TransferFunctionPresetViewModel.ResetPreset"/>) shows its transfer function on the frame.
        /// </summary>
        public TransferFunctionPresetViewModel SelectedTransferFunction
        {
            get => _selectedTransferFunction;
            set
            {
                if (_selectedTransferFunction != null)
                    _selectedTransferFunction.TransferFunctionChanged -= OnSelectedTransferFunctionChanged;
                _selectedTransferFunction = value;
                if (_selectedTransferFunction != null)
                    _selectedTransferFunction.TransferFunctionChanged += OnSelectedTransferFunctionChanged;
                RaisePropertyChanged(nameof(SelectedTransferFunction));
                RaisePropertyChanged(nameof(TransferFunction));
                ShowSelectedTransferFunction();
            }
        }

        /// <summary>The edited transfer function of the selected preset.</summary>
        public TransferFunctionViewModel TransferFunction => _selectedTransferFunction?.TransferFunction;

        public ICommand ApplyCommand { get; }

        public ICommand CancelCommand { get; }

        public ICommand SavePresetCommand { get; }

        public ICommand SavePresetAsCommand { get; }

        public ICommand DeletePresetCommand { get; }

        private void OnSelectedTransferFunctionChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(TransferFunction));
            ShowSelectedTransferFunction();
        }

        private void ShowSelectedTransferFunction()
        {
            if (_selectedTransferFunction == null || Model.MediaFrameVolumeModel == null)
                return;
            Model.MediaFrameVolumeModel.TransferFunction = _selectedTransferFunction.CreateTransferCurveModel();
        }

        private void Apply()
        {
            ShowSelectedTransferFunction();
            Model.Apply(SelectedTransferFunction);
        }

        /// <summary>Stores the edited transfer function into the selected (changeable) preset.</summary>
        private void SavePreset()
        {
            TransferFunctionPresetViewModel selected = SelectedTransferFunction;
            if (selected == null || selected.IsImmutable)
                return;
            selected.Preset.ControlPoints = selected.CreatePresetData(out double[] regionBounds);
            selected.Preset.RegionBounds = regionBounds;
            Model.SaveTransferFunctionPreset(selected.Preset);
            selected.TransferFunction.WasChanged = false;
        }

        /// <summary>
        /// Stores the edited transfer function as a new preset under a title the user confirms
        /// (suggested: a numbered copy of the selected preset's title), and selects it.
        /// </summary>
        private void SavePresetAs()
        {
            TransferFunctionPresetViewModel selected = SelectedTransferFunction;
            if (selected == null)
                return;

            var takenTitles = TransferFunctionPresets.Select(p => p.Title).ToList();
            var dialog = new NewPresetDialog(TFPresetUtility.GenerateNewPresetName(selected.Title, takenTitles), takenTitles)
            {
                Owner = DialogRootElement != null ? Window.GetWindow(DialogRootElement) : null
            };
            if (dialog.ShowDialog() != true)
                return;

            var controlPoints = selected.CreatePresetData(out double[] regionBounds);
            // The copy remembers the preset it was derived from.
            var newPreset = new TransferFunctionEditorPreset(dialog.PresetTitle, Guid.NewGuid(), selected.Preset.Id, false, regionBounds, controlPoints);
            Model.CreateTransferFunctionPreset(newPreset);

            // The source preset keeps its stored state.
            selected.ResetPreset();
            var newPresetViewModel = new TransferFunctionPresetViewModel(newPreset, PresetPreviewWidth);
            TransferFunctionPresets.Add(newPresetViewModel);
            SelectedTransferFunction = newPresetViewModel;
        }

        /// <summary>Deletes the selected (changeable) preset and selects its neighbour.</summary>
        private void DeletePreset()
        {
            TransferFunctionPresetViewModel selected = SelectedTransferFunction;
            if (selected == null || selected.IsImmutable)
                return;

            int index = TransferFunctionPresets.IndexOf(selected);
            Model.DeleteTransferFunctionPreset(selected.Preset.Id);
            TransferFunctionPresets.Remove(selected);
            SelectedTransferFunction = TransferFunctionPresets.Count > 0
                ? TransferFunctionPresets[Math.Min(index, TransferFunctionPresets.Count - 1)]
                : null;
        }
    }
}
