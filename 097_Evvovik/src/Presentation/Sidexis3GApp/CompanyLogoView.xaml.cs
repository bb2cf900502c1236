/*
 * Displays the application model's logo area. A hyperlink click opens the link's target through
 * Process.Start, and the logo image is set from an embedded resource once the control loads.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using Evvovik.Business.Sidexis3GApp;
using Evvovik.Business.Sidexis3GApp.Contracts;
using Evvovik.Presentation.Sidexis3GApp.Contracts;

namespace Evvovik.Presentation.Sidexis3GApp
{
    public partial class CompanyLogoView : UserControl, ICompanyLogoView
    {
        public CompanyLogoView(ISidexis3GAppModel app)
        {
            // The data context is assigned before InitializeComponent, so XAML bindings see the
            // model from the start.
            DataContext = app;
            InitializeComponent();
        }

        private void OnLogoClick(object sender, RoutedEventArgs e)
        {
            // Clicks that do not originate from a Hyperlink are ignored.
            if (!(e.OriginalSource is Hyperlink hyperlink)) return;
            Process.Start(hyperlink.NavigateUri.ToString());
        }

        private void Logo_Loaded(object sender, RoutedEventArgs e)
        {
            // The pack URI points into a separate resources assembly.
            imgLogo.Source = new BitmapImage(
                new Uri(
                    "pack://application:,,,/Evvovik.Sidexis3GApp.Resources;component/Images/EvvovikLogoBottom.png"));
        }
    }
}
