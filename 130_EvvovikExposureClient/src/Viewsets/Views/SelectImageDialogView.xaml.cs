/*
 * Code-behind for a two-button image choice: a click on either button records in the view model
 * whether the first image was chosen, and a double-click also runs the view model's Apply command.
 */
#nullable enable
using Evvovik.Exposure.Client.Viewsets.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Evvovik.Exposure.Client.Viewsets.Views
{
	/// <summary>
	///     Interaction logic for SelectImageDialogView.xaml
	/// </summary>
	public sealed partial class SelectImageDialogView : UserControl
	{
		public SelectImageDialogView()
		{
			InitializeComponent();

			// Keyboard focus starts on btnB when the view is built.
			btnB.Focus();
		}

		public SelectImageDialogViewModel? ViewModel
		{
			get => DataContext as SelectImageDialogViewModel;
			set => DataContext = value;
		}

		private void Evaluate(ButtonBase? sender)
		{
			var viewModel = ViewModel;

			if (viewModel is null)
				return;

			// Any sender other than btnA, including null, sets false.
			viewModel.IsFirstImageSelected = Equals(sender, btnA);
		}

		private void HandleButtonClick(object sender, RoutedEventArgs e)
		{
			Evaluate(sender as ButtonBase);
		}

		private void HandleMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// The choice is stored before Apply runs, so the command sees the double-clicked
			// button's selection.
			Evaluate(sender as ButtonBase);

			var viewModel = ViewModel;

			if (viewModel is null)
				return;

			var applyCommand = viewModel.Apply;

			if (applyCommand is null)
				return;

			applyCommand.Execute(default);
		}
	}
}
