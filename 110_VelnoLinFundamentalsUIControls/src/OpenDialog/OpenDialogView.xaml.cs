/*
 * Hosts the dialog view in a borderless, fixed-size, topmost modal window that is rebuilt on every
 * show event, and pushes tree and grid selections into the view model. OnShow must run before
 * OnClose, which closes the window OnShow stored.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Fundamentals.UI.Controls.OpenDialog.Model;

namespace VelnoLin.Fundamentals.UI.Controls.OpenDialog;

public partial class OpenDialogView
{
    private Window _window;

    public OpenDialogView()
    {
        InitializeComponent();
        InvalidateVisual();
    }

    private void Folders_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
        ViewModel.SelectedFolder = e.NewValue as OpenFolderItem;
    }

    private void OnShow(object sender, OpenDialogEventArgs e)
    {
        ViewModel.InitForDisplay();

        // Detaches this view from the previous window, since an element can be the content of only
        // one window.
        if (_window is not null)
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
                      WindowStartupLocation = e.StartupLocation,
                  };

        // GetItemAt(0) needs Folders to hold at least one item.
        if (Folders.Items.GetItemAt(0) is OpenFolderItem folder)
            folder.IsExpanded = true;

        // Blocks until the window closes.
        _window.ShowDialog();
    }

    private void OnClose(object sender, OpenDialogEventArgs e)
    {
        _window.Close();
    }

    private void Folder_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var dataGrid = sender as DataGrid;

        // A null sender gives SelectedFiles null.
        var listOfSelectedFiles = (dataGrid is null ? null : dataGrid.SelectedItems.Cast<FileItem>()?.ToList())!;
        ViewModel.SelectedFiles = listOfSelectedFiles;

        if (Folders.SelectedItem is OpenFolderItem selectedFolder)
            selectedFolder.IsExpanded = true;
    }

    private void CheckBox_Clicked(object sender, RoutedEventArgs e)
    {
        ViewModel.IsDirectoryChooser = !ViewModel.IsDirectoryChooser;
        InvalidateVisual();
    }
}
