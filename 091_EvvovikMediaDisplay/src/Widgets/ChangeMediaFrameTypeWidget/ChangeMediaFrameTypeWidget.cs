/*
 * Offers a command that opens a chooser of media frame types instead of changing the frame itself:
 * executing it only sets ShowSelectableFrameTypes to true, and the chooser is then expected to
 * query CanChangeView and call ChangeMediaView for the chosen type. The command is enabled only
 * while that flag is false, a current media frame exists, and the workspace accepts at least one
 * of the listed frame types. IsReadyForContext limits the context to dynamic media workspaces,
 * which the casts below rely on.
 */
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Tools.Extensions;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.MediaDisplay.Widgets.ChangeMediaFrameTypeWidget
{
  public partial class ChangeMediaFrameTypeWidget : CommandWidgetModelBase<IMediaWorkspaceModel>
  {
    private bool _showSelectableFrameTypes;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// While true, CanExecuteCommand returns false, so the command stays disabled until the flag is
    /// set back to false.
    /// </summary>
    public bool ShowSelectableFrameTypes
    {
      get { return _showSelectableFrameTypes;  }
      set { CompareSetRaiseProperty(ref _showSelectableFrameTypes, value, () => ShowSelectableFrameTypes); }
    }

    public MFType CurrentMediaFrameChangeType
    {
      get { return Context.GetValueOrDefault(x => x.CurrentMediaFrame.GetMFType(), null); }
    }

    private IDynamicMediaWorkspaceBase DynamicMediaWorkspace
    {
      get { return Context as IDynamicMediaWorkspaceBase; }
    }

    public bool CanChangeView(MFType mediaFrameChangeType)
    {
      // Comparing with true turns the null from a non-dynamic context into false.
      return DynamicMediaWorkspace?.CanChangeMediaFrame(DynamicMediaWorkspace?.CurrentMediaFrame, mediaFrameChangeType) == true;
    }

    public void ChangeMediaView(MFType mediaFrameChangeType)
    {
      // Nothing happens when the context is not a dynamic workspace; otherwise the widget command
      // is updated after the change is requested.
      DynamicMediaWorkspace.InvokeOnInstanceIfNotNull(d =>
      {
        d.ChangeMediaFrame(d.CurrentMediaFrame, mediaFrameChangeType);
        UpdateWidgetCommand.InvokeIfNotNull();
      });
    }

    public override bool IsReadyForContext(IMediaWorkspaceModel context)
    {
      return base.IsReadyForContext(context) && context is IDynamicMediaWorkspaceBase;
    }

    protected override bool CanExecuteCommand()
    {
      var currentMediaFrame = Context.GetValueOrDefault(i => i.CurrentMediaFrame, null);
      if (ShowSelectableFrameTypes)
        return false;
      if (currentMediaFrame == null)
        return false;
      // This direct cast holds only because IsReadyForContext accepted dynamic workspaces alone.
      var workspace = (IDynamicMediaWorkspaceBase)Context;
      // The checks short-circuit, so if the frame can change to PlanarSliceLSA, true is returned
      // without querying the remaining types.
      if (workspace.CanChangeMediaFrame(currentMediaFrame, MFTypes.PlanarSliceTSA) ||
        workspace.CanChangeMediaFrame(currentMediaFrame, MFTypes.PlanarSliceLSA))
        return true;
      if (workspace.CanChangeMediaFrame(currentMediaFrame, MFTypes.PlanarCephFrontalAP) ||
        workspace.CanChangeMediaFrame(currentMediaFrame, MFTypes.PlanarCephFrontalPA) ||
        workspace.CanChangeMediaFrame(currentMediaFrame, MFTypes.PlanarCephLateral))
        return true;
      if (workspace.CanChangeMediaFrame(currentMediaFrame, MFTypes.PlanarSliceAxial) ||
        workspace.CanChangeMediaFrame(currentMediaFrame, MFTypes.PlanarSliceCoronal) ||
        workspace.CanChangeMediaFrame(currentMediaFrame, MFTypes.PlanarSliceSagittal))
        return true;

      return workspace.CanChangeMediaFrame(currentMediaFrame, MFTypes.Perspective3D) ||
             workspace.CanChangeMediaFrame(currentMediaFrame, MFTypes.Panorama);
    }

    protected override void ExecuteCommand()
    {
      // This only opens the selection; the frame change happens later in ChangeMediaView.
      ShowSelectableFrameTypes = true;
    }
  }
}
