/*
 * Picks a foreground brush for a record from three bound values: its date, an ordered sequence of
 * Threshold objects, and a FrameworkElement whose presence is only checked. The thresholds are
 * walked in order, and the one chosen is the last one seen before the first threshold whose
 * TimePeriod matches the span from the record date to now. The chosen threshold's Color string is
 * turned into a frozen brush once and cached per threshold. White is returned whenever no brush is
 * found.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Evvovik.Business.PatientManagement.Contracts;

namespace Evvovik.Presentation.PatientManagement.Converter
{
    public class RecordDateToForegroundColorConverter : IMultiValueConverter
    {
        /// <summary>
        /// Keyed by the Threshold objects themselves. A threshold whose color string fails to
        /// convert is never added, so its conversion is attempted again on every call.
        /// </summary>
        private readonly Dictionary<Threshold, Brush> _brushCache = new Dictionary<Threshold, Brush>();
        private BrushConverter _converter = new BrushConverter();

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null
                || ReferenceEquals(values, DependencyProperty.UnsetValue)
                || values.Any(value => value == null || ReferenceEquals(value, DependencyProperty.UnsetValue))
                || values.Count() != 3)
            {
                // DoNothing leaves the target property at its current value instead of overwriting
                // it while a binding is unresolved or supplies a different number of values.
                return System.Windows.Data.Binding.DoNothing;
            }

            var defaultBrush = new SolidColorBrush(Colors.White);

            // A first value that is not a DateTime falls back to MinValue and is still compared
            // against the thresholds.
            var recordDate = DateTime.MinValue;
            if (values[0] is DateTime)
            {
                recordDate = (DateTime) values[0];
            }

            if (!(values[1] is IEnumerable<Threshold> thresholds))
            {
                return defaultBrush;
            }

            if (!(values[2] is FrameworkElement))
            {
                return defaultBrush;
            }

            Threshold lastMatchingThreshold = null;

            // Example with thresholds A, B, C: if only B matches, the loop breaks at B and A is
            // chosen. If A matches, nothing is chosen and white is returned. If none match, C is
            // chosen. A threshold without a TimePeriod never stops the loop.
            foreach (var threshold in thresholds)
            {
                if (threshold.TimePeriod != null && threshold.TimePeriod.IsBetween(recordDate, DateTime.Now))
                {
                    break;
                }

                lastMatchingThreshold = threshold;
            }

            if (lastMatchingThreshold != null && !_brushCache.ContainsKey(lastMatchingThreshold))
            {
                try
                {
                    //Caching of String -> Brush conversion: 
                    //This is an important step as ConvertFromString is very slow, but will not be executed by the framework as it will assume that a binding converter should alway return a new value.
                    var brush = _converter.ConvertFromString(lastMatchingThreshold.Color) as SolidColorBrush;
                    if (brush != null && brush.CanFreeze)
                    {
                        brush.Freeze();
                    }
                    _brushCache.Add(lastMatchingThreshold, brush);
                }
                catch (NotSupportedException)
                {
                }
                catch (FormatException)
                {
                }
            }

            if (lastMatchingThreshold != null && _brushCache.TryGetValue(lastMatchingThreshold, out var cachedBrush))
            {
                return cachedBrush;
            }

            return Brushes.White;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Convert back not supported");
        }
    }
}
