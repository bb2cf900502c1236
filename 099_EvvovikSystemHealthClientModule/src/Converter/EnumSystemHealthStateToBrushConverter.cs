/*
 * Converts a health state to a WPF brush for display: green, red or yellow by state, and
 * transparent when no state is given. The nullable overload checks for a value and then calls the
 * non-nullable one.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using Evvovik.SystemHealth.Contracts;

namespace Evvovik.SystemHealth.ClientModule.Converter
{
    public static class EnumSystemHealthStateToBrushConverter
    {
        public static Brush ToBrush(this EnumSystemHealthState? resultState)
        {
            // A missing state shows as transparent instead of throwing.
            if (!resultState.HasValue)
            {
                return Brushes.Transparent;
            }
            
            return resultState.Value.ToBrush();
        }
        
        public static Brush ToBrush(this EnumSystemHealthState resultState)
        {
            // Any value outside the three listed states, such as a cast integer, throws instead of
            // getting a colour.
            return resultState switch
            {
                EnumSystemHealthState.Green => Brushes.Green,
                EnumSystemHealthState.Red => Brushes.Red,
                EnumSystemHealthState.Yellow => Brushes.Yellow,
                _ => throw new InvalidEnumArgumentException(nameof(resultState), (int) resultState, typeof(EnumSystemHealthState))
            };
        }
    }
}
