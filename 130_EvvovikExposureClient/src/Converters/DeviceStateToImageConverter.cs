/*
 * Maps a DeviceState to the pack URI of a status icon for a WPF binding. Ok and any unlisted state
 * yield null, so no icon is shown. Input that is not a DeviceState leaves the target unchanged,
 * and conversion works one way only.
 */
using VelnoLin.Business.DeviceManagement.Contracts;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.Exposure.Client.Converters
{
    public class DeviceStateToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding.DoNothing keeps the target's current value rather than clearing it when the
            // input is null, unset or of the wrong type.
            if (value == null || value == DependencyProperty.UnsetValue || !(value is DeviceState))
            {
                return Binding.DoNothing;
            }

            var state = (DeviceState)value;

            switch (state)
            {
                // A healthy device gets null instead of an image, so no status icon is drawn.
                case DeviceState.Ok:
                    return null;
                case DeviceState.Error:
                    return new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/DeviceError.png");
                case DeviceState.Busy:
                    return new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/DeviceBusy.png");
                case DeviceState.Rescue:
                    return new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/DeviceRescue.png");
                case DeviceState.Unknown:
                    return new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/DeviceUnknown.png");
                default:
                    return null;
            }
        }

        /// <summary>
        /// Any two-way binding that uses this converter throws when writing back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Convert back not supported");
        }
    }
}
