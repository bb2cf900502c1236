using System.Windows;
using System.Windows.Controls;

namespace Sidexis3G.Maintenance.ClientUpdateProvider.ClientUpdateDialog
{
	/// <summary>
	/// Interaction logic for AutoApplyDialog.xaml
	/// </summary>
	public partial class AutoApplyDialog
	{
		public AutoApplyDialog()
		{
			// Builds the XAML buttons; until then both button fields are null.
			InitializeComponent();
		}
	}
}
