using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using Evvovik.MediaDisplay.MediaTemplate;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using System;

namespace Evvovik.MediaDisplay.Model
{
  /// <summary>
  /// Implements a <see cref="ILayoutableFrameAdapter"/> for <see cref="ILightDeskWorkspaceModel"/>.
  /// </summary>
  public class LightdeskLayoutableFrameAdapter : ILayoutableFrameAdapter
  {
    /// <summary>
    /// A readonly member representing the <see cref="ZoneLayoutTemplate"/> construction delegate.
    /// </summary>
    private readonly Func<ZoneLayoutTemplate> _zoneLayoutTemplateFactory;

    /// <summary>
    /// A readonly member representing the <see cref="StackLayoutTemplate"/> construction delegate.
    /// </summary>
    private readonly Func<StackLayoutTemplate> _stackLayoutTemplateFactory;

    /// <summary>
    /// Initializes a new instance of the <see cref="LightdeskLayoutableFrameAdapter"/> class.
    /// </summary>
    /// <param name="zoneLayoutTemplateFactory">A <see cref="ZoneLayoutTemplate"/> construction delegate.</param>
    /// <param name="stackLayoutTemplateFactory">A <see cref="StackLayoutTemplate"/> construction delegate.</param>
    public LightdeskLayoutableFrameAdapter(Func<ZoneLayoutTemplate> zoneLayoutTemplateFactory, Func<StackLayoutTemplate> stackLayoutTemplateFactory)
    {
      _zoneLayoutTemplateFactory = zoneLayoutTemplateFactory;
      _stackLayoutTemplateFactory = stackLayoutTemplateFactory;
    }

    /// <inheritdoc cref="IsLayoutableFrameHost"/>
    public Boolean IsLayoutableFrameHost(IMediaWorkspaceBase workspace)
    {
      return workspace is ILightDeskWorkspaceModel;
    }

    /// <inheritdoc cref="TryArrangeFramesSideBySide"/>
    public void TryArrangeFramesSideBySide(IMediaWorkspaceBase workspace)
    {
      // Any workspace that is not a light desk is ignored without error, which matches
      // IsLayoutableFrameHost returning false for it.
      if (!(workspace is ILightDeskWorkspaceModel lightDeskWorkspaceModel))
      {
        return;
      }

      // We are using a Zonelayout to create a side-by-side view.
      lightDeskWorkspaceModel.SetLayout(_zoneLayoutTemplateFactory.Invoke());

      // Re-layout if automatic layout is already enabled, otherwise enable it.
      if (lightDeskWorkspaceModel.AutoRequestLayout)
      {
        // If automatic layout is already on, setting it to true may not trigger a layout, so a
        // re-layout is requested explicitly. Otherwise, turning it on is relied upon to lay out
        // the new template.
        lightDeskWorkspaceModel.RequestLayout();
        return;
      }

      lightDeskWorkspaceModel.AutoRequestLayout = true;
    }

    /// <inheritdoc cref="TryArrangeFramesByToothState"/>
    public void TryArrangeFramesByToothState(IMediaWorkspaceBase workspace)
    {
      if (!(workspace is ILightDeskWorkspaceModel lightDeskWorkspaceModel))
      {
        return;
      }

      // The tooth-state arrangement uses the same zone template and steps as the side-by-side
      // arrangement. Any difference between them must come from the template or the workspace.
      lightDeskWorkspaceModel.SetLayout(_zoneLayoutTemplateFactory.Invoke());

      // Re-layout if automatic layout is already enabled, otherwise enable it.
      if (lightDeskWorkspaceModel.AutoRequestLayout)
      {
        lightDeskWorkspaceModel.RequestLayout();
        return;
      }

      lightDeskWorkspaceModel.AutoRequestLayout = true;
    }

    /// <inheritdoc cref="TryArrangeFramesOverlapped"/>
    public void TryArrangeFramesOverlapped(IMediaWorkspaceBase workspace)
    {
      // A new stack template is created on every call from the factory, so the previous layout
      // object is never reused.
      if (!(workspace is ILightDeskWorkspaceModel lightDeskWorkspaceModel))
      {
        return;
      }

      // Set manual stack-layout for stacking all frames upon each other.
      lightDeskWorkspaceModel.SetLayout(_stackLayoutTemplateFactory.Invoke());

      // Re-layout if automatic layout is already enabled, otherwise enable it.
      if (lightDeskWorkspaceModel.AutoRequestLayout)
      {
        lightDeskWorkspaceModel.RequestLayout();
        return;
      }

      lightDeskWorkspaceModel.AutoRequestLayout = true;
    }
  }
}
