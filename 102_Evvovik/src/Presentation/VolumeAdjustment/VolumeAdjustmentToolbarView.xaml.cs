/*
 * Hosts the volume adjustment toolbar as a dockable view bound to the injected view model, kept
 * visible in fullscreen and exposing that view model's configuration. Its two interaction handlers
 * set the model's IsAdjustmentInProgress flag to true while an adjustment runs and back to false
 * when it finishes.
 */
using System;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Model.Contracts;
using VelnoLin.Shell.Layout;
using VelnoLin.Business.Model.Contracts.Configuration;
using Evvovik.Business.VolumeAdjustment;

namespace Evvovik.Presentation.VolumeAdjustment
{
  /// <summary>
  ///   Interaction logic for VolumeAdjustmentToolbarView.xaml
  /// </summary>
  public partial class VolumeAdjustmentToolbarView : DockAbleView
  {
    private readonly VolumeAdjustmentToolbarViewModel _viewModel;

    public VolumeAdjustmentToolbarView(VolumeAdjustmentToolbarViewModel viewModel)
    {
      // The data context is assigned before InitializeComponent, so XAML bindings already resolve
      // against the view model when the markup loads.
      DataContext = _viewModel = viewModel;
      InitializeComponent();
    }

    public override bool RemainVisibleInFullscreenMode
    {
      get { return true; }
    }

    public override string ViewTitle
    {
      get { return Evvovik.VolumeAdjustment.Resources.Properties.Resources.Title_TiltHeadToolbar; }
    }

    public override Uri PreviewUri
    {
      // A null value here means the view supplies no preview.
      get { return null; }
    }

    protected override IOwsCategorizedConfiguration CategorizedConfiguration
    {
      get { return _viewModel.CategorizedConfiguration; }
    }

    private void InteractionPotiButton_OnInteractionFinished()
    {
      // This clears the flag that the start handler below sets.
      _viewModel.Model.IsAdjustmentInProgress = false;
    }

    private void InteractionPotiButton_OnInteractionStarted()
    {
      _viewModel.Model.IsAdjustmentInProgress = true;
    }
  }
}
