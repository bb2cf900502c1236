using System;
using System.Collections.Generic;
using System.Windows.Media;
using Evvovik.TransferFunctionEditor.Models;
using VelnoLin.Business.MediaManagement.TransferFunction;
using VelnoLin.Tools.Types;
using RegionsEnum = VelnoLin.Business.MediaManagement.TransferFunction.RegionsEnum;

namespace Evvovik.TransferFunctionEditor.ViewModels
{
    /// <summary>
    /// The editable transfer function of the editor: per region its color (alpha = opacity) and
    /// its intensity range. Every change raises <see cref="TransferFunctionChanged"/>.
    /// </summary>
    public class TransferFunctionViewModel : NotifyPropertyChangedBase
    {
        private readonly Dictionary<RegionsEnum, Color> _colors = new Dictionary<RegionsEnum, Color>();
        private readonly Dictionary<RegionsEnum, RegionIntensities> _intensities = new Dictionary<RegionsEnum, RegionIntensities>();
        private bool _wasChanged;

        /// <summary>Takes the regions of <paramref name="transferCurve"/>; regions it lacks stay transparent and empty.</summary>
        public TransferFunctionViewModel(TransferCurveModel transferCurve)
        {
            // Every enum value gets an entry in both dictionaries, so the property getters never
            // miss a key.
            foreach (RegionsEnum region in Enum.GetValues(typeof(RegionsEnum)))
            {
                // A null curve gives every region the transparent, empty default.
                RegionData regionData = transferCurve?.GetRegionData(region);
                if (regionData == null)
                {
                    _colors[region] = Colors.Transparent;
                    _intensities[region] = new RegionIntensities();
                    continue;
                }

                // Only the lower control point's color is read, so a different upper color is
                // lost. CreateTransferCurveModel writes this one color to both points.
                _colors[region] = regionData.LowerControlPoint.Color;
                _intensities[region] = new RegionIntensities
                {
                    LowerIntensity = regionData.LowerControlPoint.Value,
                    UpperIntensity = regionData.UpperControlPoint.Value,
                    RegionWidth = regionData.RegionWidth
                };
            }
        }

        /// <summary>Raised after any color or intensity changed.</summary>
        public event EventHandler TransferFunctionChanged;

        /// <summary>True once the user changed the function (set by the views), until reset.</summary>
        public bool WasChanged
        {
            get => _wasChanged;
            // Notifies even when the value is unchanged, and never raises TransferFunctionChanged.
            set { _wasChanged = value; RaisePropertyChanged(nameof(WasChanged)); }
        }

        public Color AirColor { get => _colors[RegionsEnum.Air]; set => SetColor(RegionsEnum.Air, value); }

        public Color TissueColor { get => _colors[RegionsEnum.Tissue]; set => SetColor(RegionsEnum.Tissue, value); }

        public Color DentinColor { get => _colors[RegionsEnum.Dentin]; set => SetColor(RegionsEnum.Dentin, value); }

        public Color BoneColor { get => _colors[RegionsEnum.Bone]; set => SetColor(RegionsEnum.Bone, value); }

        public Color EnamelColor { get => _colors[RegionsEnum.Enamel]; set => SetColor(RegionsEnum.Enamel, value); }

        public Color MetalColor { get => _colors[RegionsEnum.Metal]; set => SetColor(RegionsEnum.Metal, value); }

        public RegionIntensities AirIntensities { get => _intensities[RegionsEnum.Air]; set => SetIntensities(RegionsEnum.Air, value); }

        public RegionIntensities TissueIntensities { get => _intensities[RegionsEnum.Tissue]; set => SetIntensities(RegionsEnum.Tissue, value); }

        public RegionIntensities DentinIntensities { get => _intensities[RegionsEnum.Dentin]; set => SetIntensities(RegionsEnum.Dentin, value); }

        public RegionIntensities BoneIntensities { get => _intensities[RegionsEnum.Bone]; set => SetIntensities(RegionsEnum.Bone, value); }

        public RegionIntensities EnamelIntensities { get => _intensities[RegionsEnum.Enamel]; set => SetIntensities(RegionsEnum.Enamel, value); }

        public RegionIntensities MetalIntensities { get => _intensities[RegionsEnum.Metal]; set => SetIntensities(RegionsEnum.Metal, value); }

        /// <summary>
        /// The property is spelled PlaceHolder while the enum member is Placeholder; SetIntensities
        /// maps the name for the change notice.
        /// </summary>
        public RegionIntensities PlaceHolderIntensities { get => _intensities[RegionsEnum.Placeholder]; set => SetIntensities(RegionsEnum.Placeholder, value); }

        /// <summary>
        /// The function as a transfer curve: per region a lower and an upper control point at the
        /// region's intensities, both in the region's color.
        /// </summary>
        public TransferCurveModel CreateTransferCurveModel(bool isImmutable, string title, Guid id)
        {
            var curve = new TransferCurveModel(isImmutable, title, id);
            foreach (RegionsEnum region in Enum.GetValues(typeof(RegionsEnum)))
            {
                // Every region is written, including empty ones, so the curve holds data for every
                // enum value.
                RegionIntensities intensities = _intensities[region];
                Color color = _colors[region];
                curve.SetRegionData(region, new RegionData
                {
                    LowerControlPoint = new ControlPointModel(intensities.LowerIntensity, color, 0),
                    UpperControlPoint = new ControlPointModel(intensities.UpperIntensity, color, 0),
                    RegionWidth = intensities.RegionWidth
                });
            }

            return curve;
        }

        private void SetColor(RegionsEnum region, Color color)
        {
            _colors[region] = color;
            // The property name is the region name plus Color; for example, Bone gives BoneColor.
            // Enum members and property names must stay in step for bindings to update.
            RaisePropertyChanged(region + "Color");
            // Raised on every set, even when the new color equals the old one.
            TransferFunctionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void SetIntensities(RegionsEnum region, RegionIntensities intensities)
        {
            // Null is stored as an empty RegionIntensities, so the getters never return null.
            _intensities[region] = intensities ?? new RegionIntensities();
            // Placeholder is the one region whose property name differs in case from the enum
            // member, hence the special case.
            RaisePropertyChanged((region == RegionsEnum.Placeholder ? "PlaceHolder" : region.ToString()) + "Intensities");
            TransferFunctionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
