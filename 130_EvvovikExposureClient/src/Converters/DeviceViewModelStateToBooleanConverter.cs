/*
 * Multi-binding converter that asks the ExposureViewModel, the first value, whether the
 * DeviceViewModel, the second value, should be enabled. It passes the device's Model and returns
 * the answer as a boolean.
 */
using Evvovik.Exposure.Client.ViewModels;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.Exposure.Client.Converters
{
    public class DeviceViewModelStateToBooleanConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // While any source is still unset, Binding.DoNothing keeps the current value and
            // avoids casting the placeholder.
            if (values.Any(value => value == DependencyProperty.UnsetValue))
            {
                return Binding.DoNothing;
            }

            // The binding order is fixed: a different order or type makes these casts throw.
            var exposureViewModel = (ExposureViewModel)values[0];
            var deviceViewModel = (DeviceViewModel)values[1];

            return exposureViewModel.ShouldBeEnabled(deviceViewModel.Model);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Convert back not supported");
        }
    }
}
