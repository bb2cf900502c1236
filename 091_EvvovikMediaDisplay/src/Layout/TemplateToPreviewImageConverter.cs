using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Evvovik.MediaDisplay.Layout
{
    /// <summary>
    /// Value converter that converts a template object to a preview image source.
    /// </summary>
    [ValueConversion(typeof(object), typeof(ImageSource))]
    public class TemplateToPreviewImageConverter : IValueConverter
    {
        /// <summary>
        /// Gets the singleton instance of the <see cref="TemplateToPreviewImageConverter"/> class.
        /// </summary>
        public static TemplateToPreviewImageConverter Instance => _instance ?? (_instance = new TemplateToPreviewImageConverter());

        /// <summary>
        /// Converts a template into a preview image source.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value is ignored, so every template gets the same preview, and a new
            // DrawingImage is built on each call.
            return TemplatePreviewRenderer.RenderTemplatePreview();
        }

        /// <summary>
        /// Converting a preview image source back into a template is not supported.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>Never returns.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only OneWay or OneTime bindings can use this converter, since any write-back throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Created lazily on the first read of Instance. The creation is not locked, so concurrent
        /// first reads may create more than one, but the converter holds no state.
        /// </summary>
        private static TemplateToPreviewImageConverter _instance;
    }
}
