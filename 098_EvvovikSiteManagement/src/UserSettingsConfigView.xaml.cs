/*
 * A WPF user control for user settings that takes its view model as its DataContext, moves
 * keyboard focus to a text box when adding a user, and lets a toggle switch the view model's item
 * view between all users and only those not marked inactive.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VelnoLin.Fundamentals.UI.Controls;
using Evvovik.SiteManagement.Resources;
using Evvovik.Business.SiteManagement.Contracts;

namespace Evvovik.SiteManagement
{
    public partial class UserSettingsConfigView : UserControl
    {
        public UserSettingsConfigView(UserSettingsConfigViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        /// <summary>
        /// Yields null when the DataContext is not a UserSettingsConfigViewModel.
        /// </summary>
        private UserSettingsConfigViewModel ViewModel => DataContext as UserSettingsConfigViewModel;

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                DataContext = ViewModel;
            }
        }

        private void AddUserClicked(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(TextBoxDegree);
        }

        private void HorizontalToggleSwitch_IsCheckedChanged()
        {
            if (PART_ShowOnlyActiveUsers_tglbtn.IsChecked)
            {
                // Keeps only items whose IsInactive is false.
                ViewModel.ItemsView.Filter = (user) => (user as UserConfigurationItem).IsInactive == false;
            }
            else
            {
                ViewModel.ItemsView.Filter = null;
            }
            // Makes the view re-evaluate its items against the current filter.
            ViewModel.ItemsView.Refresh();
        }
    }
}
