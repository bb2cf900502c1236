/*
 * Shows a swapping view model held in DataContext. The view-model constructor chains to the
 * parameterless one, so InitializeComponent runs before DataContext is assigned.
 */
using Evvovik.Exposure.Client.Viewsets.Editor.ViewModels;
using System.Windows.Controls;

namespace Evvovik.Exposure.Client.Viewsets.Editor.Views
{
	/// <summary>
	///     Interaction logic for SwappingView.xaml
	/// </summary>
	public partial class SwappingView
	{
		public SwappingViewModel ViewModel
		{
			get => (SwappingViewModel)DataContext;
			set => DataContext = value;
		}

		public SwappingView()
		{
			InitializeComponent();
		}

		public SwappingView(SwappingViewModel viewModel) : this()
		{
			ViewModel = viewModel;
		}
	}
}
