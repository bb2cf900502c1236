/*
 * Hosts the volume adjustment screen. The view model is set as DataContext before
 * InitializeComponent, so the bindings built there resolve against it. Tab selection changes
 * raised by the markup are passed to the view model.
 */
using System.Windows.Controls;
using VelnoLin.Tools.Extensions.Debugging;

using VolumeAdjustmentScreenViewModel = Evvovik.Presentation.VolumeAdjustment.VolumeAdjustmentScreenViewModel;

namespace Evvovik.Presentation.VolumeAdjustment
{
  /// <summary>
  /// Interaction logic for VolumeAdjustmentScreenView.xaml
  /// </summary>
  public partial class VolumeAdjustmentScreenView : UserControl
  {
    private VolumeAdjustmentScreenViewModel _viewModel;

    public VolumeAdjustmentScreenView(VolumeAdjustmentScreenViewModel viewModel)
    {
      _viewModel = viewModel;
      DataContext = viewModel;
      InitializeComponent();
      // Registration for debugging is skipped when running inside the designer.
      if (VelnoLin.Tools.DesignTime.IsInDesignMode) return;
      this.RegisterForDebug(string.Empty, true);
    }

    private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      _viewModel.OnTabSelectionChanged();
    }
  }
}
