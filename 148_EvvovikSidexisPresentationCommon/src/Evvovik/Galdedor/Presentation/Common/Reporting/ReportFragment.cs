using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
    /// <summary>
    /// A wrapper to reuse <see cref="FrameworkContentElement"/> such as <see cref="Table"/>, <see cref="Paragraph"/>, <see cref="Floater"/>
    /// in this application
    /// </summary>
    [ContentProperty("Content")]
    public class ReportFragment : FrameworkElement
    {
        /// <summary>
        /// The field is private and registered in the static constructor. Content is reached
        /// through the CLR property, which XAML uses as the content property so a flow element can
        /// be nested directly.
        /// </summary>
        private static readonly DependencyProperty ContentProperty;
        public FrameworkContentElement Content
        {
            get { return (FrameworkContentElement)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public ReportFragment()
        {
        }

        static ReportFragment()
        {
            ContentProperty = DependencyProperty.Register(nameof(Content), typeof(FrameworkContentElement), typeof(ReportFragment),
                                                          new PropertyMetadata(null));
        }
    }
}
