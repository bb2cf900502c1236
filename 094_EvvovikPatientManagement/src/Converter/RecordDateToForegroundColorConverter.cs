/*
 * Picks a foreground brush for a record from its date and an ordered list of color thresholds, for
 * a WPF multi-binding with three inputs. Convert walks the thresholds and takes the one just
 * before the first whose time period matches the span from the record date to now. It turns that
 * threshold's color string into a frozen brush and caches it per threshold, so each string is
 * parsed once. Missing or malformed input gives Binding.DoNothing or white.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using VelnoLin.Tools;
using Evvovik.PatientManagement.Contracts;

namespace Evvovik.PatientManagement.Converter
{
    public class RecordDateToForegroundColorConverter : IMultiValueConverter
    {
        /// <summary>
        /// Holds frozen brushes keyed by threshold; a failed color parse adds no entry, so that
        /// threshold is parsed again on the next call.
        /// </summary>
        private readonly Dictionary<LastMediaConfigurationThreshold, Brush> _brushCache;
        private BrushConverter _converter;

        public RecordDateToForegroundColorConverter()
        {
            _brushCache = new Dictionary<LastMediaConfigurationThreshold, Brush>();
            _converter = new BrushConverter();
        }

        #region Implementation of IMultiValueConverter

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values == DependencyProperty.UnsetValue)
            {
                return System.Windows.Data.Binding.DoNothing;
            }

            // Any null or unset input, or a count other than three, leaves the target value
            // unchanged rather than painting a default.
            if (values.Any(value => value == null || value == DependencyProperty.UnsetValue))
            {
                return System.Windows.Data.Binding.DoNothing;
            }

            if (values.Count() != 3)
            {
                return System.Windows.Data.Binding.DoNothing;
            }

            Brush result = new SolidColorBrush(Colors.White);
            // A first value that is not a DateTime falls back to DateTime.MinValue and is still
            // tested against the periods.
            var dateValue = DateTime.MinValue;
            if (values[0] is DateTime)
            {
                dateValue = (DateTime)values[0];
            }

            var thresholds = values[1] as IEnumerable<LastMediaConfigurationThreshold>;
            if (thresholds == null || !(values[2] is FrameworkElement))
            {
                return result;
            }

            LastMediaConfigurationThreshold lastMediaConfigurationThreshold = null;

            // Keeps the entry before the first match: with [A, B, C] and B's period matching, A is
            // chosen; with no match, C; if A itself matches, nothing is chosen and the result is
            // white.
            foreach (var col in thresholds)
            {
                if (col.TimePeriod != null && col.TimePeriod.IsBetween(dateValue, DateTime.Now))
                {
                    break;
                }
                lastMediaConfigurationThreshold = col;
            }

            if (lastMediaConfigurationThreshold == null)
            {
                return Brushes.White;
            }

            if (!_brushCache.ContainsKey(lastMediaConfigurationThreshold))
            {
                try
                {
                    // The as cast gives null for a brush that is not solid; that null is still
                    // cached and returned.
                    var colorBrush = _converter.ConvertFromString(lastMediaConfigurationThreshold.Color) as SolidColorBrush;

                    if (colorBrush != null)
                    {
                        if (colorBrush.CanFreeze)
                        {
                            // Freezing makes the shared cached brush read-only so it can be reused
                            // across bindings.
                            colorBrush.Freeze();
                        }
                    }
                    _brushCache.Add(lastMediaConfigurationThreshold, colorBrush);
                }
                catch (NotSupportedException)
                {
                    //Got Null
                    return System.Windows.Data.Binding.DoNothing;
                }
                catch (FormatException)
                {
                    return System.Windows.Data.Binding.DoNothing;
                }
            }

            return _brushCache[lastMediaConfigurationThreshold];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Convert back not supported");
        }


        #endregion
    }
}
