using System.Windows.Controls;

namespace Evvovik.Exposure.Client.Viewsets.Editor.Views
{
    /// <summary>
    /// Interaction logic for EditView.xaml
    /// </summary>
    public partial class EditView : UserControl
    {
        /// <summary>
        /// All controls and layout come from EditView.xaml; no code-behind behaviour.
        /// </summary>
        public EditView()
        {
            InitializeComponent();
        }
    }
}
