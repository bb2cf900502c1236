using System.Windows;

namespace VelnoLin.Fundamentals.UI.Controls.OpenDialog;

/// <summary>
///     Interaction logic for OpenDialogView.xaml
/// </summary>
public partial class OpenDialogView
{
}
