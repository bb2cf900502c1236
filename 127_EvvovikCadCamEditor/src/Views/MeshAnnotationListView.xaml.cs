/*
 * Keeps the mesh list's three grid columns sized and makes clicks on a row's combo box or toggle
 * switch select that row. The visibility column is held at 45 units. The import column is 105
 * units wide in import mode and hidden at 0 otherwise. The descriptor column gets the remaining
 * room, both when the control resizes and when a header is dragged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using VelnoLin.Tools.Exceptions;
using Evvovik.CadCamEditor.ViewModels;

namespace Evvovik.CadCamEditor.Views
{
  public partial class MeshAnnotationListView
  {
    private CadCamEditorViewModel _meshViewModel;

    public MeshAnnotationListView()
    {
      InitializeComponent();

      // Passing true for handledEventsToo lets drag deltas still reach this handler after the
      // header thumb marks them handled.
      lvwMeshes.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);
    }

    private CadCamEditorViewModel ViewModel
    {
      get
      {
        // The view model is cached on the first non-null lookup, so a later DataContext change is
        // not picked up.
        if (null == _meshViewModel)
        {
          _meshViewModel = DataContext as CadCamEditorViewModel;
        }
        return _meshViewModel;
      }
    }

    private void Thumb_DragDelta(object sender, DragDeltaEventArgs eventArgs)
    {
      if (!(eventArgs.OriginalSource is Thumb thumb))
      {
        return;
      }

      if (!(thumb.TemplatedParent is GridViewColumnHeader columnHeader))
      {
        return;
      }

      switch (columnHeader.Name)
      {
        case var name when name.Equals(gdvwVisibilityColumnHeader.Name):
          // Snapping back to 45 on every drag delta makes the visibility column effectively
          // non-resizable.
          gdvwVisibilityColumn.Width = 45;

          break;
        case var name when name.Equals(gdvwDescriptorColumnHeader.Name):
          {
            if (columnHeader.Column.ActualWidth < 130)
            {
              columnHeader.Column.Width = 130;
            }

            // For example, a 400-wide list in import mode caps the descriptor column at 400 - 45 -
            // 105 = 250.
            var maxWidth = lvwMeshes.ActualWidth - 45;
            if (ViewModel.IsEditorInImportMode)
            {
              maxWidth -= 105;
            }

            if (columnHeader.Column.ActualWidth > maxWidth)
            {
              columnHeader.Column.Width = maxWidth;
            }
          }
          break;
        case var name when name.Equals(gdvwImportColumnHeader.Name):
          {
            // Outside import mode, dragging cannot reveal the import column.
            columnHeader.Column.Width = ViewModel.IsEditorInImportMode ? 105 : 0;
            break;
          }
      }
    }

    private void UpdateColumnWidths()
    {
      var columnWidth = lvwMeshes.ActualWidth - 45d;

      gdvwVisibilityColumn.Width = 45d;

      if (null == ViewModel)
      {
        return;
      }

      // This covers a list that is not yet laid out or is narrower than the 45-unit visibility
      // column.
      if (columnWidth <= 0)
      {
        return;
      }

      if (ViewModel.IsEditorInImportMode)
      {
        columnWidth -= 105;
        // For example, a 500-wide list gives 455 - 105 = 350, so the descriptor column is capped
        // at 200.
        gdvwDescriptorColumn.Width = Math.Min(200, columnWidth);
        gdvwImportColumn.Width = 105;
        return;
      }

      gdvwDescriptorColumn.Width = Math.Min(200, columnWidth);
      gdvwImportColumn.Width = 0d;
    }

    private void ComboBox_OnPreviewMouseDown(object sender, MouseButtonEventArgs eventArgs)
    {
      if (!(sender is ComboBox comboBox))
      {
        return;
      }

      // Handling the preview event selects the row before the combo box opens.
      SelectItem(comboBox);
    }

    private void MeshAnnotationListView_OnSizeChanged(object sender, SizeChangedEventArgs eventArgs)
    {
      UpdateColumnWidths();
    }

    private void SelectItem(DependencyObject element)
    {
      switch (element)
      {
        case null:
          throw new OwsInvalidArgumentException("Null reference: element");
        default:
        {
          // This finds the list row containing the clicked control, or returns null when the click
          // is outside any row.
          var parentListBoxItem = lvwMeshes.ContainerFromElement(element) as ListBoxItem;
          if (parentListBoxItem == null)
          {
            return;
          }

          var selectedItem = parentListBoxItem.Content;
          lvwMeshes.SelectedItem = selectedItem;
          break;
        }
      }
    }

    private void ToggleSwitch_OnPreviewMouseDown(object sender, MouseButtonEventArgs eventArgs)
    {
      if (!(sender is VelnoLin.Fundamentals.UI.Controls.HorizontalToggleSwitch toggleSwitch))
      {
        return;
      }

      SelectItem(toggleSwitch);
    }
  }
}
