/*
 * Picks one of six brushes held in settable properties to show an item's ImportState as an icon.
 * Convert switches on the state and returns the matching brush. A brush left unassigned makes
 * Convert return null for its state, so the target draws nothing. Conversion back is not
 * supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using Evvovik.ImportModule.UI;

namespace Evvovik.ImportModule.Converter
{
    [ValueConversion(typeof(ImportState), typeof(Brush))]
    public class ImportStateConverter : IValueConverter
    {
        #region public properties

        /// <summary>
        /// Brush returned for ImportState.Import. Each property below likewise pairs with the
        /// ImportState member of matching name.
        /// </summary>
        public Brush IconImport { get; set; }

        public Brush IconImportWithInfo { get; set; }

        public Brush IconNoImport { get; set; }

        public Brush IconNotImportable { get; set; }

        public Brush IconNoImportWithInfo { get; set; }

        public Brush IconNoImportWithWarning { get; set; }

        #endregion public properties

        #region IValueConverter implementations

        public Object Convert (Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding.DoNothing keeps the target's current value, so a null or wrongly typed
            // source leaves the previous icon in place instead of clearing it.
            if (!(value is ImportState))
                return Binding.DoNothing;

            var state = (ImportState)value;

            switch (state)
            {
                case ImportState.Import:
                    return IconImport;

                case ImportState.ImportWithInfo:
                    return IconImportWithInfo;

                case ImportState.NoImport:
                    return IconNoImport;

                case ImportState.NotImportable:
                    return IconNotImportable;

                case ImportState.NoImportWithInfo:
                    return IconNoImportWithInfo;

                case ImportState.NoImportWithWarning:
                    return IconNoImportWithWarning;

                default:
                    // Any value outside the named members, such as an integer cast to ImportState,
                    // falls back to the warning icon.
                    return IconNoImportWithWarning;
            }
        }

        public Object ConvertBack (Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("Conversion back not supported");
        }

        #endregion IValueConverter implementations
    }
}
