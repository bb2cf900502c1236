/*
 * Shows the home view. Its background image is loaded from a URI that the view model supplies.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Evvovik.Business.Sidexis3GApp;
using Evvovik.Presentation.Sidexis3GApp.Contracts;

namespace Evvovik.Presentation.Sidexis3GApp
{
    /// <summary>
    /// Interaction logic for HomeView.xaml
    /// </summary>
    public partial class HomeView : UserControl, IHomeView
    {
        private readonly Uri _imageUri;

        public HomeView(IHomeViewModel viewModel)
        {
            DataContext = viewModel;
            // The URI is read once here, so later changes to the view model's ImageUri do not
            // reach the background.
            _imageUri = viewModel.ImageUri;
            InitializeComponent();
        }

        private void ViewBackground_Loaded(object sender, RoutedEventArgs e)
        {
            // The image loads only when the background element raises Loaded.
            imgViewBackground.Source = new BitmapImage(_imageUri);
        }
    }
}
