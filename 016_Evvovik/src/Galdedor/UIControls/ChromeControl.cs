/*
 * Button subclass that adds a CornerRadius dependency property, which defaults to a zero radius,
 * and registers itself as its own default style key. This lets a theme style that targets
 * ChromeControl apply, and lets a template bind the radius.
 */
using System.CodeDom;
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Galdedor.UIControls
{
    public class ChromeControl : Button
    {
        #region Public Fields

        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
            "CornerRadius",
            typeof(CornerRadius),
            typeof(ChromeControl),
            new PropertyMetadata(new CornerRadius()));

        #endregion

        #region Ctor and Dtor

        static ChromeControl()
        {
            // Without this override, the control would take the plain Button style.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ChromeControl),
                new FrameworkPropertyMetadata(typeof(ChromeControl)));
        }

        #endregion

        #region Public Properties

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        #endregion
    }
}
