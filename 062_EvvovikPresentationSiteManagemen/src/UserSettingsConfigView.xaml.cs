/*
 * Code-behind for a WPF view that keeps its view model in DataContext, and sends keyboard focus to
 * the TextBoxDegree input when the add-user handler runs.
 */
using Evvovik.Presentation.SiteManagement.Contracts;
using System.Windows;
using System.Windows.Input;

namespace Evvovik.Presentation.SiteManagement
{
    /// <summary>
    /// Interaktionslogik für UserSettingsConfigView.xaml
    /// </summary>
    public partial class UserSettingsConfigView : IUserSettingsConfigView
    {
        public UserSettingsConfigView()
        {
            InitializeComponent();
        }

        public IUserSettingsConfigViewModel ViewModel
        {
            // The "as" cast returns null whenever DataContext holds an object that does not
            // implement the interface.
            get { return this.DataContext as IUserSettingsConfigViewModel; }
            set { this.DataContext = value; }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                this.DataContext = ViewModel;
            }
        }

        private void AddUserClicked(object sender, RoutedEventArgs e)
        {
            // Typing after the click then goes straight into TextBoxDegree.
            Keyboard.Focus(TextBoxDegree);
        }
    }
}
