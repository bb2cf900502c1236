using System;
using System.Collections.ObjectModel;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using Evvovik.GrayScaleEditor.Models;
using Evvovik.GrayScaleEditor.Properties;

namespace Evvovik.GrayScaleEditor.ViewModels
{
    /// <summary>
    /// View model of the grayscale editor: shows the model's three frames and turns the positions
    /// of the adjuster's two thresholds into the gray value window set on the edited volume.
    /// </summary>
    internal sealed class GrayScaleEditorViewModel : ViewModelBase
    {
        private readonly GrayScaleEditorModel _model;
        private readonly IMediaFrameViewModelFactory _mediaFrameViewModelFactory;
        private double _relativeMinValue;
        private double _relativeMaxValue;
        private double _boneValueShift;

        public GrayScaleEditorViewModel(GrayScaleEditorModel model, IMediaFrameViewModelFactory mediaFrameViewModelFactory, IVolumeModel volume)
        {
            _model = model;
            _mediaFrameViewModelFactory = mediaFrameViewModelFactory;

            // The adjuster starts at the volume's current window: the left threshold at its lower
            // end, the right threshold at its upper end.
            var adjustment = volume.EffectiveGrayscaleAdjustment;
            if (adjustment != null)
            {
                var (left, right) = GrayscaleWindow.ToThresholds(adjustment.RelativeCenter, adjustment.RelativeWidth);
                _relativeMaxValue = left;
                _relativeMinValue = right;
                _boneValueShift = adjustment.BoneShiftValue;
            }
            else
            {
                _relativeMaxValue = 0d;
                _relativeMinValue = 1d;
            }

            Frames = new ObservableCollection<IMediaFrameViewModel>();
            AddFrame(_model.MediaFrameModelLeft);
            AddFrame(_model.MediaFrameModelMiddle);
            AddFrame(_model.MediaFrameModelRight);
            _model.SelectedFramesChanged += HandleSelectedFramesChanged;

            ApplyCommand = new OwsUICommand(HandleApply);
            CancelCommand = new OwsUICommand(HandleCancel);
        }

        /// <summary>
        /// True when the editor was opened as a tool on a shown volume rather than from the import.
        /// </summary>
        public bool IsUsedAsTool { get; set; }

        public string Title => Resources.Description;

        /// <summary>
        /// The frames shown side by side: left slice, middle slice, 3D view.
        /// </summary>
        public ObservableCollection<IMediaFrameViewModel> Frames { get; }

        /// <summary>
        /// Relative position (0..1) of the adjuster's left threshold, where the window starts.
        /// </summary>
        public double RelativeMaxValue
        {
            get => _relativeMaxValue;
            private set
            {
                _relativeMaxValue = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Relative position (0..1) of the adjuster's right threshold, where the window ends.
        /// </summary>
        public double RelativeMinValue
        {
            get => _relativeMinValue;
            private set
            {
                _relativeMinValue = value;
                RaisePropertyChanged();
            }
        }

        public double BoneValueShift
        {
            get => _boneValueShift;
            set
            {
                _boneValueShift = value;
                RaisePropertyChanged();
                UpdateWindow();
            }
        }

        public bool ShowCutAreas
        {
            get => _model.ShowCutAreas;
            set
            {
                _model.ShowCutAreas = value;
                _model.UpdateInteractionMode();
                RaisePropertyChanged();
            }
        }

        public IOwsUICommand ApplyCommand { get; }

        public IOwsUICommand CancelCommand { get; }

        /// <summary>
        /// Takes the thresholds' new relative positions from the adjuster and shows the resulting
        /// window on the frames.
        /// </summary>
        public void ApplyRelativeValues(double leftPercent, double rightPercent)
        {
            var (left, right) = GrayscaleWindow.NormalizeThresholds(leftPercent, rightPercent);
            RelativeMaxValue = left;
            RelativeMinValue = right;
            UpdateWindow();
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                _model.SelectedFramesChanged -= HandleSelectedFramesChanged;
            }

            base.Dispose(isDisposing);
        }

        private void UpdateWindow()
        {
            var (center, width) = GrayscaleWindow.FromThresholds(RelativeMaxValue, RelativeMinValue);
            _model.UpdateGrayscaleWindow(center, width, BoneValueShift);
        }

        private void HandleApply()
        {
            var (center, width) = GrayscaleWindow.FromThresholds(RelativeMaxValue, RelativeMinValue);
            _model.Apply(center, width, BoneValueShift);
        }

        private void HandleCancel() => _model.Cancel();

        private IMediaFrameViewModel CreateFrameViewModel(IMediaFrameModel frameModel)
        {
            var viewModel = _mediaFrameViewModelFactory.CreateViewModel(frameModel);
            _model.CreateContextMenu(viewModel as IMediaFrameViewModelVolProjection);
            return viewModel;
        }

        private void AddFrame(IMediaFrameModel frameModel)
        {
            if (frameModel != null)
            {
                Frames.Add(CreateFrameViewModel(frameModel));
            }
        }

        /// <summary>
        /// Replaces the view model of the replaced frame at its place with one of the new frame.
        /// </summary>
        private void HandleSelectedFramesChanged(object sender, SelectedFrameChangedArgs e)
        {
            for (var i = 0; i < Frames.Count; i++)
            {
                if (Frames[i].Model == e.OldMediaFrameModel)
                {
                    var old = Frames[i];
                    Frames[i] = CreateFrameViewModel(e.NewMediaFrameModel);
                    (old as IDisposable)?.Dispose();
                    return;
                }
            }
        }
    }
}
