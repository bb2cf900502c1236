/*
 * Code-behind for the mirroring confirmation dialog view. Its DataContext also serves as its typed
 * view model.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Sidexis.Presentation.Common.MediaManagement;
/// <summary>
/// Interaction logic for MirroringConfirmationDialogView.xaml
/// </summary>
public partial class MirroringConfirmationDialogView : UserControl
{
	public MirroringConfirmationDialogView()
	{
		InitializeComponent();
    }

    public MirroringConfirmationDialogViewModel ViewModel
    {
	    get { return DataContext as MirroringConfirmationDialogViewModel; }
	    set { DataContext = value; }
    }
    /// <summary>
    /// Once the view has loaded, this moves keyboard focus to the Cancel button, so the dialog
    /// opens with Cancel focused and not Apply.
    /// </summary>
    private void HandleLoaded(object sender, RoutedEventArgs e)
    {
	    btnCancel.Focus();

    }
}
