/*
 * Hosts the language settings screen and binds its XAML to the given view model.
 */
using System.Windows.Controls;

namespace Evvovik.SiteManagement
{
    /// <summary>
    /// Interaction logic for LanguageSettingsConfigView.xaml
    /// </summary>
    public partial class LanguageSettingsConfigView : UserControl
    {
        public LanguageSettingsConfigView(LanguageSettingsConfigViewModel viewModel)
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this view model.
            DataContext = viewModel;
        }
    }
}
