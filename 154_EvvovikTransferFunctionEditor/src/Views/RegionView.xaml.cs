/*
 * Keeps a row of seven star-sized grid columns (air, tissue, dentin, bone, enamel, metal,
 * placeholder) in step with the region fractions of a TransferFunctionViewModel, in both
 * directions. On load, data-context change or width change, UpdateRegionWidths scales the model
 * fractions to pixels and writes them to the columns. A splitter drag reads the columns back,
 * turns them into lower/upper intensities and region widths for the model, and marks it changed.
 * Both paths share _transferFunction, and columns are only written after Loaded has set
 * _regionViewLoaded and a view model is present.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.TransferFunctionEditor.Models;
using Evvovik.TransferFunctionEditor.ViewModels;

namespace Evvovik.TransferFunctionEditor.Views
{
    /// <summary>
    /// Interaction logic for RegionView.xaml
    /// </summary>
    public partial class RegionView
    {
        #region Dependency Properties

        /// <summary>
        /// Optional logger; every use goes through ?. so an unset value just silences the messages.
        /// </summary>
        public static readonly DependencyProperty LoggerProperty = DependencyProperty.Register("Logger",
            typeof (ILogger), typeof (RegionView));

        public ILogger Logger
        {
            get { return (ILogger) GetValue(LoggerProperty); }
            set
            {
                SetValue(LoggerProperty, value);
            }
        }

        #endregion

        // Flag if loaded
        private bool _regionViewLoaded;
        /// <summary>
        /// Filled from RegionControlGrid's DataContext when the data context changes, or through
        /// TransferFunction.
        /// </summary>
        private TransferFunctionViewModel _transferFunction;

        #region Constructor

        public RegionView()
        {
            InitializeComponent();
        }

        #endregion Constructor

        public TransferFunctionViewModel TransferFunction
        {
            get => _transferFunction;
            set
            {
                _transferFunction = value;
            }
        }

        /// <summary>
        /// Converts the six model fractions into column widths, then gives the placeholder column
        /// whatever is left. Example: fractions 0.1, 0.2, 0.1, 0.2, 0.1, 0.1 with completeWidth 500
        /// give 50, 100, 50, 100, 50, 50, a sum of 400, so the placeholder gets 100.
        /// </summary>
        private void UpdateRegionWidths()
        {
            if (_transferFunction != null && _regionViewLoaded)
            {
                double completeWidth = AirWidth.Width.Value + TissueWidth.Width.Value + DentinWidth.Width.Value +
                                       BoneWidth.Width.Value + EnamelWidth.Width.Value + MetalWidth.Width.Value +
                                       PlaceholderWidth.Width.Value;
                // If the current column values add up to 6 within tolerance, 6 is used as the
                // total; otherwise the grid's actual width minus 5 on each side is used.
                if (DoubleEqual(completeWidth, 6))
                {
                    completeWidth = 6;
                }
                else
                {
                    completeWidth = RegionControlGrid.ActualWidth - Convert.ToDouble(5) - Convert.ToDouble(5);
                }

                var airWidth = _transferFunction.AirIntensities.RegionWidth * completeWidth;
                var tissueWidth = _transferFunction.TissueIntensities.RegionWidth * completeWidth;
                var dentinWidth = _transferFunction.DentinIntensities.RegionWidth * completeWidth;
                var boneWidth = _transferFunction.BoneIntensities.RegionWidth * completeWidth;
                var enamelWidth = _transferFunction.EnamelIntensities.RegionWidth * completeWidth;
                var metalWidth = _transferFunction.MetalIntensities.RegionWidth * completeWidth;

                var sum = airWidth + tissueWidth + dentinWidth + boneWidth + enamelWidth + metalWidth;

                var placeholderWidth = _transferFunction.PlaceHolderIntensities.RegionWidth * completeWidth;

                // When the regions fill or overflow the total, the placeholder is set to 0 rather
                // than a negative width.
                if (sum < completeWidth)
                {
                    Logger?.Debug("[RegionView] UpdateRegionWidths: Adjusting placeholder width to fill the remaining space...");
                    placeholderWidth = completeWidth - sum;
                }
                else
                {
                    placeholderWidth = 0;
                    Logger?.Warn("[RegionView] UpdateRegionWidths: The calculated width of all regions might be too wide to fit into the complete width");
                }
                
                // Star units make these values proportions of the grid's space rather than fixed
                // pixels.
                AirWidth.Width = new GridLength(airWidth, GridUnitType.Star);
                TissueWidth.Width = new GridLength(tissueWidth, GridUnitType.Star);
                DentinWidth.Width = new GridLength(dentinWidth, GridUnitType.Star);
                BoneWidth.Width = new GridLength(boneWidth, GridUnitType.Star);
                EnamelWidth.Width = new GridLength(enamelWidth, GridUnitType.Star);
                MetalWidth.Width = new GridLength(metalWidth, GridUnitType.Star);
                PlaceholderWidth.Width = new GridLength(placeholderWidth, GridUnitType.Star);
            }
            else
            {
                // Happens when this runs before Loaded or before a view model has been set; the
                // columns keep their old widths.
                Logger?.Warn("RegionView: UpdateRegionWidths can't be performed! Either Transfer function is null, or the region view has not been loaded");
            }           
        }

        /// <summary>
        /// Absolute tolerance of 0.0001, so 5.99995 counts as equal to 6.
        /// </summary>
        private bool DoubleEqual(double d1, double d2)
        {
            return Math.Abs(d1 - d2) <= 0.0001;
        }

        /// <summary>
        /// Places a region's lower and upper intensities at its quarter and three-quarter points,
        /// as fractions of completeWidth. Example: startX 100, regionWidth 40, completeWidth 400
        /// give lower 0.275, upper 0.325 and width 0.1.
        /// </summary>
        private RegionIntensities CalcStandardRegionIntensities(double startX, double regionWidth, double completeWidth)
        {
            var newIntensities = new RegionIntensities();
            newIntensities.LowerIntensity = (startX + 0.25 * regionWidth) / completeWidth;
            newIntensities.UpperIntensity = (startX + 0.75 * regionWidth) / completeWidth;
            newIntensities.RegionWidth = regionWidth / completeWidth;

            return newIntensities;
        }

        /// <summary>
        /// Reads the star values the splitters have just changed and rebuilds the model's
        /// intensities from left to right, each region starting where the previous one ended.
        /// </summary>
        private void RegionGridSplitters_OnDragDelta(object sender, DragDeltaEventArgs eventArgs)
        {
            var airWidth = AirWidth.Width.Value;
            var tissueWidth = TissueWidth.Width.Value;
            var dentinWidth = DentinWidth.Width.Value;
            var boneWidth = BoneWidth.Width.Value;
            var enamelWidth = EnamelWidth.Width.Value;
            var metalWidth = MetalWidth.Width.Value;
            var placeholderWidth = PlaceholderWidth.Width.Value;

            var neededWidth = airWidth + tissueWidth + dentinWidth + boneWidth + enamelWidth + metalWidth + placeholderWidth;

            // Scale from the summed star values to the grid's usable width (actual width minus 5
            // on each side); it is applied to the six region widths, while positions are divided
            // by the unscaled neededWidth.
            var ratio = (RegionControlGrid.ActualWidth - Convert.ToDouble(5) - Convert.ToDouble(5)) / neededWidth;
            airWidth *= ratio;
            tissueWidth *= ratio;
            dentinWidth *= ratio;
            boneWidth *= ratio;
            enamelWidth *= ratio;
            metalWidth *= ratio;

            var startX = 0.0;
            // Air differs from the other regions: its lower and upper intensities are the edges of
            // its span, not the quarter points.
            var airIntensities = new RegionIntensities();
            airIntensities.LowerIntensity = startX / neededWidth;
            airIntensities.UpperIntensity = (startX + airWidth) / neededWidth;
            airIntensities.RegionWidth = airWidth / neededWidth;
            _transferFunction.AirIntensities = airIntensities;

            startX += airWidth;
            _transferFunction.TissueIntensities = CalcStandardRegionIntensities(startX, tissueWidth, neededWidth);

            startX += tissueWidth;
            _transferFunction.DentinIntensities = CalcStandardRegionIntensities(startX, dentinWidth, neededWidth);

            startX += dentinWidth;
            _transferFunction.BoneIntensities = CalcStandardRegionIntensities(startX, boneWidth, neededWidth);

            startX += boneWidth;
            _transferFunction.EnamelIntensities = CalcStandardRegionIntensities(startX, enamelWidth, neededWidth);

            startX += enamelWidth;
            _transferFunction.MetalIntensities = CalcStandardRegionIntensities(startX, metalWidth, neededWidth);

            startX += metalWidth;
            // The placeholder takes what remains of neededWidth after the six scaled regions; a
            // negative remainder is clamped to 0 below.
            placeholderWidth = neededWidth - startX;
            if (placeholderWidth < 0)
            {
                Logger?.Warn("[RegionView] RegionGridSplitters_OnDragDelta: placeholder width is negative, setting to 0 instead!");
                placeholderWidth = 0;
            }

            var placeholderIntensities = new RegionIntensities();
            placeholderIntensities.LowerIntensity = startX / neededWidth;
            // The placeholder always reaches the top of the intensity range.
            placeholderIntensities.UpperIntensity = 1.0;
            placeholderIntensities.RegionWidth = placeholderWidth / neededWidth;
            _transferFunction.PlaceHolderIntensities = placeholderIntensities;

            TransferFunction.WasChanged = true;

            // Marks the drag as handled so the event does not travel further up the element tree.
            eventArgs.Handled = true;
        }
        private void RegionView_OnLoaded(object sender, RoutedEventArgs eventArgs)
        {
            // The flag must be set before the update, since UpdateRegionWidths does nothing until
            // it is true.
            _regionViewLoaded = true;
            UpdateRegionWidths();
        }
        private void RegionView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            // A null DataContext leaves _transferFunction null and the update only logs; a
            // DataContext of another type makes the cast throw.
            _transferFunction = (TransferFunctionViewModel) RegionControlGrid.DataContext;
            UpdateRegionWidths();
        }

        private void RegionControlGrid_OnSourceUpdated(object sender, DataTransferEventArgs eventArgs)
        {
            // Any binding in the grid that writes back to its source marks the transfer function
            // as changed.
            TransferFunction.WasChanged = true;
        }

        private void RegionView_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only width matters, because the columns divide the horizontal space.
            if (e.WidthChanged)
            {
                UpdateRegionWidths();
            }
        }
    }
}
