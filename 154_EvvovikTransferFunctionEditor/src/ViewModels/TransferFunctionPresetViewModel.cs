using System;
using System.Collections.Generic;
using Evvovik.TransferFunctionEditor.Models;
using Evvovik.TransferFunctionEditor.Utility;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;
using VelnoLin.Business.MediaManagement.TransferFunction;
using VelnoLin.Tools.Types;
using RegionsEnum = VelnoLin.Business.MediaManagement.TransferFunction.RegionsEnum;

namespace Evvovik.TransferFunctionEditor.ViewModels
{
    /// <summary>
    /// One entry of the preset list: a stored preset and the transfer function being edited from
    /// it. <see cref="ResetPreset"/> drops the edits and starts again from the stored preset.
    /// </summary>
    public class TransferFunctionPresetViewModel : NotifyPropertyChangedBase
    {
        private static readonly RegionsEnum[] AllRegions = (RegionsEnum[])Enum.GetValues(typeof(RegionsEnum));

        private TransferFunctionViewModel _transferFunction;

        public TransferFunctionPresetViewModel(TransferFunctionEditorPreset preset, double previewWidth)
        {
            Preset = preset ?? throw new ArgumentNullException(nameof(preset));
            PreviewWidth = previewWidth;
            ResetPreset();
        }

        /// <summary>Raised when the edited transfer function changed or was reset.</summary>
        public event EventHandler TransferFunctionChanged;

        public TransferFunctionEditorPreset Preset { get; }

        public string Title => Preset.Title;

        public bool IsImmutable => Preset.IsImmutable;

        /// <summary>
        /// The id the applied transfer function takes, by which the caller recognises the active
        /// transfer function: the preset's id.
        /// </summary>
        public Guid ActiveTransferFunctionId => Preset.Id;

        /// <summary>Width of the preset's preview in the list.</summary>
        public double PreviewWidth { get; }

        public TransferFunctionViewModel TransferFunction
        {
            get => _transferFunction;
            private set
            {
                if (_transferFunction != null)
                    _transferFunction.TransferFunctionChanged -= OnTransferFunctionChanged;
                _transferFunction = value;
                _transferFunction.TransferFunctionChanged += OnTransferFunctionChanged;
                RaisePropertyChanged(nameof(TransferFunction));
            }
        }

        /// <summary>Starts the transfer function again from the stored preset, dropping all edits.</summary>
        public void ResetPreset()
        {
            ITransferFunctionModel presetModel = TFPresetUtility.ConvertTransferFunctionPreset(Preset);
            TransferCurveModel curve = TFPresetUtility.CreateTransferFunctionModelFromCustomPresetData(presetModel, Preset, AllRegions);
            TransferFunction = new TransferFunctionViewModel(curve);
            TransferFunctionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The edited transfer function as a curve with the preset's title and id.</summary>
        public TransferCurveModel CreateTransferCurveModel()
        {
            return TransferFunction.CreateTransferCurveModel(Preset.IsImmutable, Preset.Title, Preset.Id);
        }

        /// <summary>
        /// The edited transfer function as preset data: its control points, and its region bounds
        /// in <paramref name="regionBounds"/>.
        /// </summary>
        public List<PresetControlPoint> CreatePresetData(out double[] regionBounds)
        {
            return TFPresetUtility.ConvertTFModelToPresetData(CreateTransferCurveModel(), AllRegions.Length, out regionBounds);
        }

        private void OnTransferFunctionChanged(object sender, EventArgs e)
        {
            TransferFunctionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
