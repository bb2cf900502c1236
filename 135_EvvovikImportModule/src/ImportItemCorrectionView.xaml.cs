/*
 * WPF user control that disposes its ImportItemDetailsViewModel data context when unregistered;
 * registration does nothing, and the saveConfiguration flag is ignored.
 */
using System.Windows.Controls;
using VelnoLin.Shell.Contracts.Layout;
using Evvovik.ImportModule.MediaImport;

namespace Evvovik.ImportModule;

public partial class ImportItemCorrectionView : UserControl, IRegistrationAware
{
	public ImportItemCorrectionView()
	{
		InitializeComponent();
	}

	public void OnRegistered()
	{
	}

	public void OnUnregistered(bool saveConfiguration)
	{
		// A null DataContext or one of another type is left undisposed.
		if (base.DataContext is ImportItemDetailsViewModel importItemDetailsViewModel)
		{
			importItemDetailsViewModel.Dispose();
		}
	}
}
