/*
 * Multi-binding converter that yields a device's enabled state by passing the bound device model
 * to the bound exposure view model's ShouldBeEnabled. The exposure must be the first binding and
 * the device model the second. Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Evvovik.Exposure.Client.ViewModels;

namespace Evvovik.Exposure.Client.Converters
{
    public class DeviceStateToBooleanConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            #region VerifyToParameter

            // While any binding is still unset, the target is left unchanged, because casting an
            // unset value below would throw.
            if (values.Any(value => value == DependencyProperty.UnsetValue))
            {
                return Binding.DoNothing;
            }

            #endregion VerifyToParameter

            var exposure = (ExposureViewModel) values[0];
            var model = (VelnoLin.Business.DeviceManagement.Contracts.IDeviceModel) values[1];

            return exposure.ShouldBeEnabled(model);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Convert back not supported");
        }

        #endregion IMultiValueConverter Members
    }
}
