/*
 * A dockable view that takes its view model from DataContext and routes grid and text box events
 * to it. Double-clicking a finding row restores view state from the selected model. A finding's
 * text box locks that finding when it gets keyboard focus, and commits the edit and releases the
 * locks when it loses focus. The configuration passed to the constructor reaches the base class
 * through the overridden property.
 */
namespace Evvovik.Presentation.Diagnosis
{
  using Contracts;
  using VelnoLin.Shell.Contracts.Layout;
  using VelnoLin.Business.Model.Contracts.Configuration;
  using VelnoLin.Presentation.Common.Contracts;
  using VelnoLin.Shell.Layout;
  using VelnoLin.Tools;
  using VelnoLin.Tools.Extensions;
  using Evvovik.Diagnosis.Resources.Properties;
  using System;
  using System.Windows;
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for DiagnosisView.xaml
  /// </summary>
  [ViewSortHint("100")]
  public partial class DiagnosisView : DockAbleView, IDiagnosisView
  {
    private readonly IOwsCategorizedConfiguration _categorizedConfiguration;

    /// <summary>
    /// Initializes a new instance of the <see cref="DiagnosisView"/> class.
    /// </summary>
    public DiagnosisView(IOwsCategorizedConfiguration categorizedConfiguration)
    {
      _categorizedConfiguration = categorizedConfiguration;
      InitializeComponent();
    }

    /// <inheritdoc />
    public IDiagnosisViewModel ViewModel
    {
      // Yields null whenever DataContext holds something else, which is why every handler below
      // calls it null-conditionally.
      get => DataContext as IDiagnosisViewModel;
      set => DataContext = value;
    }

    /// <inheritdoc />
    public override bool RemainVisibleInFullscreenMode => true;

    /// <inheritdoc />
    public override Uri PreviewUri => null;

    /// <inheritdoc />
    public override string ViewTitle => Evvovik.Diagnosis.Resources.Properties.Resources.ToolbarTitle;

    protected override IOwsCategorizedConfiguration CategorizedConfiguration => _categorizedConfiguration;

    private void HandleDataGridMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      // Clicks where the grid's current item is not a finding, such as an empty grid, are ignored.
      if (!(sender is DataGrid dataGrid) || !(dataGrid.CurrentItem is FindingViewModel))
      {
        return;
      }

      ViewModel?.RestoreViewStateFromSelectedModel();
    }

    private void HandleTextBoxLoaded(object sender, RoutedEventArgs e)
    {
      if (!(sender is TextBox textBox))
      {
        return;
      }

      // Puts the caret after the last character on load, so typing continues the existing text
      // instead of starting at its beginning.
      textBox.SelectionStart = textBox.Text.Length;
    }

    private void HandleTextBoxLostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
    {
      // The edit lock is released after the commit, so leaving the text box always unlocks the
      // finding even if committing fails.
      try
      {
        ViewModel?.CommitCurrentItem();
      }
      finally
      {
        ViewModel?.UnlockItems();
      }
    }

    private void HandleLostMouseFocus(object sender, System.Windows.Input.MouseEventArgs e)
    {
    }

    private void HandleLostMouseGotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
    {
      // Only a text box bound to a finding locks it, and the lost-focus handler unlocks it again.
      if (!(sender is TextBox textBox) || !(textBox.DataContext is IFindingViewModel finding))
      {
        return;
      }

      ViewModel?.LockItem(finding);
    }
  }
}
