/*
 * Code-behind for the print view: it loads the XAML at construction and exposes the data context
 * as a typed print view model.
 */
using VelnoLin.Fundamentals.UI.Controls;
using System.Windows.Controls;

namespace Evvovik.Reporting
{
	/// <summary>
	/// Interaction logic for PrintMediaView.xaml
	/// </summary>
	public partial class PrintMediaView : UserControl
	{
		public PrintMediaView()
		{
			InitializeComponent();
		}

		
		/// <summary>
		/// Returns null whenever DataContext holds some other type.
		/// </summary>
		public PrintMediaViewModel ViewModel { set => DataContext = value; get => DataContext as PrintMediaViewModel; }
	}
}
