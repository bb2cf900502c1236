/*
 * Two-way converter between a GraphicPerformanceMode and a three-step slider position: HIGH is 2,
 * MID is 1, and LOW or any other value is 0, with a null value treated as HIGH.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Evvovik.Sidexis.Business.Common.Configuration;

namespace Evvovik.Presentation.Sidexis3GApp.Converter
{
    public class GraphicModeToSliderValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return 2d;
            }

            double sliderValue = 0;
            // Unboxing throws InvalidCastException if the bound value is not this enum type.
            GraphicPerformanceMode performanceMode = (GraphicPerformanceMode) value;

            switch (performanceMode)
            {
                case GraphicPerformanceMode.HIGH:
                    return 2d;
                case GraphicPerformanceMode.MID:
                    sliderValue = 1d;
                    break;
                case GraphicPerformanceMode.LOW:
                    sliderValue = 0d;
                    break;
                default:
                    sliderValue = 0d;
                    break;
            }

            return sliderValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Rounds the slider value to the nearest step: below 0.5 is LOW, below 1.5 is MID, and
            // anything else is HIGH. So a dragged value of 1.2 maps to MID, and 1.5 maps to HIGH.
            var newValue = (double) value;

            if (newValue < 0.5)
            {
                return GraphicPerformanceMode.LOW;
            }

            if (newValue < 1.5)
            {
                return GraphicPerformanceMode.MID;
            }

            return GraphicPerformanceMode.HIGH;
        }
    }
}
