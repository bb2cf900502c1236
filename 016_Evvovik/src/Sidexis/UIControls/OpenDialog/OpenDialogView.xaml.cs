/*
 * Hosts the open-dialog user control in a modal, borderless window and passes tree and grid
 * selections on to its view model. OnShow detaches the control from any earlier window and wraps
 * it in a new fixed 800 by 600 topmost window. It then prepares the view model, expands the first
 * tree node and blocks in ShowDialog until OnClose closes that window. The selection handlers copy
 * the chosen folder and files into the view model, and the checkbox toggles directory-chooser
 * mode.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Evvovik.Sidexis.UIControls.OpenDialog.Model;

namespace Evvovik.Sidexis.UIControls.OpenDialog
{
  /// <summary>
  /// Interaktionslogik für OpenDialogView.xaml
  /// </summary>
  public partial class OpenDialogView : UserControl
  {
    private Window _window;

    public OpenDialogView()
    {
      this.InitializeComponent();
      InvalidateVisual();
    }

    private void Folders_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
      ViewModel.SelectedFolder = e.NewValue as OpenFolderItem;
    }

    private void OnShow(object sender, OpenDialogEventArgs e)
    {
      // A WPF element can be the content of only one window, so the control is released from the
      // previous window before a new one takes it.
      if (_window != null)
        _window.Content = null;

      _window = new Window
      {

        Content = this,
        SizeToContent = SizeToContent.Manual,
        ResizeMode = ResizeMode.NoResize,
        WindowStyle = WindowStyle.None,
        BorderThickness = new Thickness(0),
        Title = e.Caption,
        ShowInTaskbar = false,
        Topmost = true,
        Height = 600,
        Width = 800,
        Owner = e.Owner,
        WindowStartupLocation = e.StartupLocation

      };

      ViewModel.InitForDisplay();

      // The first top-level tree item is expanded after InitForDisplay has prepared the data; an
      // item that is not an OpenFolderItem is skipped by the cast.
      OpenFolderItem o = Folders.Items.GetItemAt(0) as OpenFolderItem;
      if (o != null)
        o.IsExpanded = true;
      // ShowDialog blocks here until OnClose closes this same window.
      _window.ShowDialog();
    }

    private void OnClose(object sender, OpenDialogEventArgs e)
    {
      _window.Close();
    }

    private void Folder_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      var dataGrid = sender as DataGrid;

      // Each selected row is cast to FileItem; a sender that is not a DataGrid sets the selection
      // to null.
      ViewModel.SelectedFiles = dataGrid == null ? null : dataGrid.SelectedItems.Cast<FileItem>().ToList();

      OpenFolderItem o = Folders.SelectedItem as OpenFolderItem;
      if (o != null)
        o.IsExpanded = true;
    }

    private void CheckBox_Clicked(object sender, RoutedEventArgs e)
    {
      ViewModel.IsDirectoryChooser = !ViewModel.IsDirectoryChooser;
      InvalidateVisual();
    }
  }
}
