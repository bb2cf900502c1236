/*
 * Maps a dockable view's state to one of three configurable margins, for one-way bindings only;
 * converting back throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using VelnoLin.Shell.Contracts.Layout;

namespace Evvovik.Presentation.MediaManagement.Converter
{
    public class DockAbleViewStateToMarginConverter : IValueConverter
    {
        /// <summary>
        /// Any margin property left unset defaults to a zero Thickness.
        /// </summary>
        public Thickness AutoHiddenMargin { get; set; }

        public Thickness DockedMargin { get; set; }

        public Thickness FloatingMargin { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, unset or non-state values return Binding.DoNothing, so the binding keeps the
            // target's current margin instead of applying a zero thickness.
            if ((value == null) || (value == DependencyProperty.UnsetValue) || !(value is DockAbleViewState))
            {
                return Binding.DoNothing;
            }

            switch ((DockAbleViewState)value)
            {
                case DockAbleViewState.AutoHidden:
                    return this.AutoHiddenMargin;
                case DockAbleViewState.Docked:
                    return this.DockedMargin;
                case DockAbleViewState.Floating:
                    return this.FloatingMargin;
                // Any other enum value also leaves the target unchanged.
                default:
                    return Binding.DoNothing;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Conversion back not supported");
        }
    }
}
