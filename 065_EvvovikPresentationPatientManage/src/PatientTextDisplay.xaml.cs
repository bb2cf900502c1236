using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Presentation.PatientManagement
{
    /// <summary>
    /// Control to display a given text in a PACS patient name formated manner.
    /// </summary>
    public class PatientTextDisplay : Control
    {
        /// <summary>
        /// Makes the control pick up its default style from the theme resources.
        /// </summary>
        static PatientTextDisplay()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PatientTextDisplay), new FrameworkPropertyMetadata(typeof(PatientTextDisplay)));
        }
    }
}
