/*
 * WPF user control for language settings whose view model lives in its DataContext, so assigning
 * ViewModel is what links the view to its data.
 */
namespace Evvovik.Presentation.SiteManagement
{
	using Evvovik.Presentation.SiteManagement.Contracts;
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for LanguageSettingsConfigView.xaml
	/// </summary>
	public partial class LanguageSettingsConfigView : UserControl, ILanguageSettingsConfigView
	{
		public LanguageSettingsConfigView()
		{
			InitializeComponent();
		}

		public ILanguageSettingsConfigViewModel ViewModel
		{
			// Yields null whenever the DataContext holds anything other than a language-settings
			// view model.
			get => DataContext as ILanguageSettingsConfigViewModel;
			set => DataContext = value;
		}
	}
}
