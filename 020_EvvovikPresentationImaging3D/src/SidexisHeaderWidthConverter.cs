/*
 * A multi-value converter that splits a header's width around a point into left and right parts,
 * leaving a fixed gap next to that point.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.Presentation.Imaging3D
{
    public class SidexisHeaderWidthConverter : IMultiValueConverter
    {
        private const double ROTATOR_GAP = 30;

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null ||
                values.Length < 2)
            {
                // Missing or unset inputs leave the target unchanged.
                return Binding.DoNothing;
            }

            if (values[0] == DependencyProperty.UnsetValue ||
                values[1] == DependencyProperty.UnsetValue)
            {
                return Binding.DoNothing;
            }

            Point leftPosition = (Point)values[0];
            double width = (double)values[1];

            // If the parameter is true the result is the left part, otherwise the right part. With
            // X 300 and width 1000, this gives 270 or 670.
            return (bool)parameter ? leftPosition.X - ROTATOR_GAP : width - leftPosition.X - ROTATOR_GAP;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
