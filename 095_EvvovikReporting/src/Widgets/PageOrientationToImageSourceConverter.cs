/*
 * Maps a PageOrientation value to one of three brushes supplied through settable properties, for
 * use in a one-way WPF binding. A brush property left unset is returned as null when its
 * orientation comes in.
 */
#pragma warning disable 1591

namespace Evvovik.Reporting.Widgets
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;

    using VelnoLin.Presentation.Printing.Contracts;
    
    [ValueConversion(typeof(PageOrientation), typeof(System.Windows.Media.Brush))]
    public class PageOrientationToImageSourceConverter : IValueConverter
    {
        private Brush autoImageSource;
        public Brush AutoImageSource
        {
            get
            {
                return this.autoImageSource;
            }
            set
            {
                this.autoImageSource = value;
            }
        }

        private Brush landScapeImageSource;
        /// <summary>
        ///  The landscape image source.
        /// </summary>
        public Brush LandScapeImageSource
        {
            get
            {
                return this.landScapeImageSource;
            }
            set
            {
                this.landScapeImageSource = value;
            }
        }

        private Brush portraitImageSource;
        /// <summary>
        ///  The portrait image source.
        /// </summary>
        public Brush PortraitImageSource
        {
            get
            {
                return this.portraitImageSource;
            }
            set
            {
                this.portraitImageSource = value;
            }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding.DoNothing leaves the target property at its current value instead of
            // assigning null while the source is missing or not yet resolved.
            if ((value == null) || (value == DependencyProperty.UnsetValue))
            {
                return Binding.DoNothing;
            }

            // A value of any other type, such as a string, is likewise ignored, so the cast below
            // cannot throw.
            if (!(value is PageOrientation))
            {
                return Binding.DoNothing;
            }

            var orientation = (PageOrientation)value;
            // A numeric value outside the three named members, e.g. (PageOrientation)7, matches no
            // case and falls through to the auto brush after the switch.
            switch (orientation)
            {
                case PageOrientation.Auto:
                    return this.AutoImageSource;
                case PageOrientation.Portrait:
                    return this.PortraitImageSource;
                case PageOrientation.Landscape:
                    return this.LandScapeImageSource;
            }

            // default
            return this.AutoImageSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only source-to-target conversion is supported, so a binding that tries to write back
            // through this converter throws here.
            throw new NotSupportedException();
        }
    }
}
#pragma warning restore 1591
