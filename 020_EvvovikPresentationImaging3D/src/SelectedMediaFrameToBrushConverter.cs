using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;

namespace Evvovik.Presentation.Imaging3D
{
    /// <summary>
    /// Takes the selected frame(object[0]) and a media frame(object[1]) and returns either BorderBrush or NormalStateBorderBrush
    /// based on if the frame is the selected frame.
    /// </summary>
    public class SelectedMediaFrameToBrushConverter : IMultiValueConverter
    {
        public Brush BorderBrush { get; set; }

        public Brush NormalStateBorderBrush { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var selectedMediaFrame      = values[0] as IMediaFrameViewModel;
            var mediaFrame  = values[1] as IMediaFrameViewModel;

            // Either value missing or of the wrong type yields UnsetValue, so the binding falls
            // back to its default instead of a brush.
            if (selectedMediaFrame == null || mediaFrame == null || values == DependencyProperty.UnsetValue)
                return DependencyProperty.UnsetValue;

            // Matching is by reference: only the very same view model instance gets the highlight
            // brush, not an equal copy.
            return ReferenceEquals(selectedMediaFrame, mediaFrame) ? BorderBrush : NormalStateBorderBrush;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
