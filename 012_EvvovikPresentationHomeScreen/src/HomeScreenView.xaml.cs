/*
 * Code-behind for the home screen view, whose ViewModel property reads and writes the DataContext
 * that the XAML bindings use.
 */
using System;
using System.Windows;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Presentation.HomeScreen.Contracts;

namespace Evvovik.Presentation.HomeScreen
{
    /// <summary>
    /// HomeScreenView.xaml の相互作用ロジック
    /// </summary>
    public partial class HomeScreenView : IHomeScreenView
    {
        public HomeScreenView()
        {
            InitializeComponent();
        }

        public IHomeScreenViewModel ViewModel
        {
            // A direct cast, so a DataContext of another type makes the getter throw
            // InvalidCastException, while null comes back as null.
            get { return (IHomeScreenViewModel)DataContext; }
            set
            {
                DataContext = value;
            }
        }

        private void HomeScreenView_OnLayoutUpdated(object sender, EventArgs e)
        {
            if (ActualHeight > 0 && ActualWidth > 0)
            {
                var _ = Visibility;
            }
        }
    }
}
