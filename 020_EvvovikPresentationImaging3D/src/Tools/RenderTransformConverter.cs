/*
 * A multi-value converter that builds a translation centring an element on a focus point, so that
 * it can move with that point.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Evvovik.Presentation.Imaging3D.Tools
{
    /// <summary>
    /// Multiconverter to translate point to focus point in canvas
    /// </summary>
    public class RenderTransformConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // If any input is unset or of the wrong type, the current transform is kept.
            if (values.Any(value => DependencyProperty.UnsetValue == value)) return Binding.DoNothing;
            if (!(values[0] is Point) || !(values[1] is FrameworkElement) || !(values[2] is double)) return Binding.DoNothing;

            var focusPoint = (Point)values[0];
            var element = (FrameworkElement)values[1];
            var splitter = (double)values[2];

            double translateOffsetX = focusPoint.X - element.ActualWidth / 2;
            // The splitter size is added to the element's height before halving. For a focus point
            // of (400, 300), a 200 by 150 element and a splitter of 10, the offset is (300, 220).
            double translateOffsetY = focusPoint.Y - (element.ActualHeight + splitter) / 2;

            return new TranslateTransform
            {
                X = translateOffsetX,
                Y = translateOffsetY
            };
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
