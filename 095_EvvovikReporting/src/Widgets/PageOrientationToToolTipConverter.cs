/*
 * One-way binding converter that maps a PageOrientation to one of three tooltip strings. Those
 * strings are supplied through its settable properties, and ConvertBack always throws
 * NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using VelnoLin.Presentation.Printing.Contracts;

namespace Evvovik.Reporting.Widgets
{
    [ValueConversion(typeof(PageOrientation), typeof(string))]
    public class PageOrientationToToolTipConverter : IValueConverter
    {
        public string PortraitToolTip { get; set; }

        public string LandScapeToolTip { get; set; }

        public string AutoImageToolTip { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unset values and values that are not a PageOrientation both return
            // Binding.DoNothing. The binding target therefore keeps its current tooltip instead of
            // being cleared.
            if (value == DependencyProperty.UnsetValue) 
                return Binding.DoNothing;

            if (!(value is PageOrientation pageOrientation)) 
                return Binding.DoNothing;

            switch (pageOrientation)
            {
                case PageOrientation.Portrait: 
                    return PortraitToolTip;
                case PageOrientation.Landscape: 
                    return LandScapeToolTip;
                case PageOrientation.Auto: 
                    return AutoImageToolTip;
                // Any orientation other than the three handled ones yields null.
                default:
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) 
        { 
            throw new NotSupportedException("Conversion Back not supported");
        }
    }
}
