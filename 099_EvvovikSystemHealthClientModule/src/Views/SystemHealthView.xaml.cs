/*
 * Code-behind for the health window: loading it initializes the view model read from DataContext,
 * and the cast throws unless that is a SystemHealthViewModel.
 */
using Evvovik.SystemHealth.ClientModule.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.SystemHealth.ClientModule.Views;

public partial class SystemHealthView : Window
{
    public SystemHealthViewModel ViewModel => (SystemHealthViewModel)DataContext;

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        ViewModel.Initialize();
    }

    private void Measurements_ScrollViewer_Loaded(object sender, RoutedEventArgs e)
    {
        Measurements_ScrollViewer.ScrollToVerticalOffset(0);
    }
}
