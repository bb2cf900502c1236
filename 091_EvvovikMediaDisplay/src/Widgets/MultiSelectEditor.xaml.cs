/*
 * Code-behind for the multi-select editor view that only loads its XAML content.
 */
using System.Windows.Controls;
using VelnoLin.Presentation.Controls.Contracts;

namespace Evvovik.MediaDisplay.Widgets;

public partial class MultiSelectEditor : UserControl
{
    /// <summary>
    /// Constructor
    /// </summary>
    public MultiSelectEditor()
    {
        this.InitializeComponent();
    }
}
