/*
 * WPF screen that receives its view model through the constructor and sets it as DataContext
 * before the XAML loads.
 */
using System.Windows.Controls;

namespace Evvovik.ImportModule;

public sealed partial class PatientSelectionScreen : UserControl
{
	public PatientSelectionScreen(PatientSelectionScreenViewModel viewModel)
	{
		base.DataContext = viewModel;
		InitializeComponent();
	}
}
