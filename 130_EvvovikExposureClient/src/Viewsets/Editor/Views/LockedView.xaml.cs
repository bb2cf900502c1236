using System.Windows.Controls;

namespace Evvovik.Exposure.Client.Viewsets.Editor.Views
{
    /// <summary>
    /// Interaction logic for LockedView.xaml
    /// </summary>
    public partial class LockedView : UserControl
    {
        /// <summary>
        /// Has no model; the view only loads its markup.
        /// </summary>
        public LockedView()
        {
            InitializeComponent();
        }
    }
}
