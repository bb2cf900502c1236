using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Evvovik.Presentation.SiteManagement.Contracts;

namespace Evvovik.SiteManagement
{
    /// <summary>
    /// The site settings page: address, logo, dental chart notation and the report header layout.
    /// </summary>
    public partial class SiteSettingsConfigView : UserControl
    {
        public SiteSettingsConfigView(SiteSettingsConfigViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        private SiteSettingsConfigViewModel ViewModel => DataContext as SiteSettingsConfigViewModel;

        /// <summary>
        /// Puts a copy of the header component chosen in the list at the end of the line whose
        /// index the button's Tag holds; the view model rebuilds the layout from the changed line.
        /// </summary>
        private void AddComponentClicked(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null || !(HeaderBaseComponentsList.SelectedItem is HeaderInfoComponent template))
            {
                return;
            }

            var row = RowOf(int.Parse((string)((Button)sender).Tag));
            row?.Add(new HeaderInfoComponent(template.DisplayText, template.FormatText));
        }

        /// <summary>
        /// Removes the component of the clicked button from the line that holds it.
        /// </summary>
        private void RemoveComponentClicked(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null || !(((Button)sender).Tag is HeaderInfoComponent component))
            {
                return;
            }

            for (var rowId = 0; rowId < 4; rowId++)
            {
                var row = RowOf(rowId);
                if (row != null && row.Remove(component))
                {
                    return;
                }
            }
        }

        private ObservableCollection<HeaderInfoComponent> RowOf(int rowId)
        {
            switch (rowId)
            {
                case 0: return ViewModel.Row0;
                case 1: return ViewModel.Row1;
                case 2: return ViewModel.Row2;
                case 3: return ViewModel.Row3;
                default: return null;
            }
        }
    }
}
