/*
 * Code-behind for an administration user control that loads its XAML content and suppresses item
 * mouse presses while Ctrl is held.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Evvovik.Exposure.Client.Viewsets.Editor.Views
{
    /// <summary>
    /// Interaction logic for AdministrationView.xaml
    /// </summary>
    public partial class AdministrationView : UserControl
    {
        #region Construction

        public AdministrationView()
        {
            InitializeComponent();
            _rootUserControl.UpdateLayout();
        }

        private void HandleItemPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Setting Handled during the preview phase keeps Ctrl-clicks from reaching the item;
            // other presses pass through.
            e.Handled = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
        }
        #endregion
    }
}
