/*
 * Binds the view to the view model passed to its constructor, through the DataContext. The next
 * button is switched on or off through the interop view interface, a double-click on an item runs
 * the readiness command, and a mouse press while either Ctrl key is held is cancelled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using VelnoLin.Shell.Contracts.Layout;

using Evvovik.Exposure.Client.ViewModels;

namespace Evvovik.Exposure.Client.Views
{
    /// <summary>
    ///   Interaction logic for IndicationView.xaml
    /// </summary>
    public partial class IndicationView : UserControl, IInteropView
    {
        /// <summary>Ctor.</summary>
        public IndicationView(IndicationViewModel indicationViewModel)
        {
            InitializeComponent();

            ViewModel = indicationViewModel;
        }

        public IndicationViewModel ViewModel
        {
            // Returns null if the DataContext was later set to some other type.
            get { return DataContext as IndicationViewModel; }
            set { DataContext = value; }
        }

        #region IInteropView implementation

        public void ViewInteropElements()
        {
            btnNext.IsEnabled = true;
        }

        public void HideInteropElements()
        {
            btnNext.IsEnabled = false;
        }

        #endregion
        #region user interaction

        private void HandleItemMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ViewModel.AcquisitionReadinessCommand.Execute(null);
        }

        private void HandleItemPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the tunnelling preview event handled keeps the press from reaching the item
            // while Ctrl is held.
            e.Handled = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
        }

        #endregion
    }
}
