/*
 * Abstract base for a Sidexis media workspace. It routes interactions to its media frames, applies
 * pan, zoom and slice scrolling to the current frame, renders frames for export and for the
 * clipboard, and registers a shared set of commands per layout view. SetInteraction is the single
 * way to change the interaction: InteractionContextChanged moves the InteractionFinished
 * subscription from the old interaction to the new one and pushes the new one to every frame, and
 * InteractionFinished then falls back to NoSpecificInteraction. After restoration from DTOs,
 * frames may be converted to another MF type, and UpdateMedia asserts that all media belong to at
 * most one patient.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using System.Collections.Generic;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Rendering;
using Rotation = VelnoLin.Tools.Extensions.Rotation;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Presentation.Common.Converters;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Tools;
using Evvovik.Sidexis.Common.Resources.Properties;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using Evvovik.Sidexis.Business.Common.MediaFrame;
using VelnoLin.Business.MediaManagement.Interaction;

namespace Evvovik.Sidexis.Business.Common.MediaWorkspace
{
  /// <summary>
  /// Provides a base abstraction for an workspacemodel within the Sidexis MVC framework that provides meta data features.
  /// </summary>
  public abstract partial class SidexisMediaWorkspaceBase : MediaWorkspaceBase, ISidexisMediaWorkspaceModel
  {
    #region Fields
    /// <summary>
    /// The three commands that RegisterCommonCommands and UnregisterCommonCommands handle together
    /// for each layout view; duplicates are detected by comparing their Key.
    /// </summary>
    private readonly IOwsCommand _cancelInteractionCommand;
    private readonly IOwsCommand _closeCurrentWorkspaceCommand;
    private readonly IOwsCommand _renderCurrentMediaFrameToClipboardCommand;
    private IInteraction _interaction;
    /// <summary>
    /// Run by the close command after the current workspace has been removed from the session.
    /// </summary>
    private readonly ShowCurrentWorkspaceWorkflow _showCurrentWorkspaceWorkflow;
    private readonly MFTypeConfiguration _mediaFrameTypeConfiguration;
    private readonly ISidexisMediaFrameFactory _mediaFrameFactory;
    private readonly MediaWorkspaceMediaCheck _mediaCheck;
    private readonly IRenderService _renderService;
    private readonly IMediaDescriptorNameResolver _mediaDescriptorNameResolver;
    #endregion

    #region Properties

    /// <summary>
    /// The setter is private, so a change only comes through SetInteraction, which keeps event
    /// subscriptions and frame interactions in step with this value.
    /// </summary>
    public IInteraction Interaction
    {
      get { return _interaction; }
      private set { CompareSetRaiseProperty(ref _interaction, value); }
    }

    protected static string CancelCommandKey
    {
      get { return "SidexisMediaWorkspaceBase_" + "CancelCommand"; }
    }

    protected static string CloseCurrentWorkspaceCommandKey
    {
      get { return "SidexisMediaWorkspaceBase_" + "CloseCurrentWorkspaceCommand"; }
    }

    protected static string RenderCurrentMediaFrameToClipboardCommandKey
    {
      get { return "SidexisMediaWorkspaceBase_" + "RenderCurrentFrameCommand"; }
    }

    protected MFTypeConfiguration MediaFrameTypeConfiguration
    {
      get { return _mediaFrameTypeConfiguration; }
    }

    protected ISidexisMediaFrameFactory MediaFrameFactory
    {
      get { return _mediaFrameFactory; }
    }

    protected MediaWorkspaceMediaCheck MediaCheck
    {
      get { return _mediaCheck; }
    }

    protected IRenderService RenderService
    {
      get { return _renderService; }
    }

    protected IMediaDescriptorNameResolver MediaDescriptorNameResolver
    {
      get { return _mediaDescriptorNameResolver; }
    }

    #endregion

    /// <summary>
    /// NoSpecificInteraction is always accepted; any other interaction needs at least one frame
    /// that accepts it, so with no frames at all it is rejected.
    /// </summary>
    public virtual bool CanHandleInteraction(IInteraction interaction)
    {
      // Guard: If none of the mediaframes is suitable to handle the specified context, reject interaction.
      if (!(interaction is NoSpecificInteraction))
      {
        return MediaFrames.Any(frame => frame.CanHandleInteraction(interaction));
      }
      return true;
    }

    /// <summary>
    /// The comparison is by reference, so a new instance of the same interaction type still counts
    /// as a change. Frames and subscriptions are updated before Interaction is assigned.
    /// </summary>
    public void SetInteraction(IInteraction interaction)
    {
      var oldInteraction = Interaction;

      // Guard: Nothing to do if interaction is equal.
      if (interaction == Interaction)
      {
        return;
      }

      InteractionContextChanged(oldInteraction, interaction);
      Interaction = interaction;
    }

    #region IMediaView implementation

    /// <summary>
    /// Dividing by the zoom makes the pan follow the pointer at any scale: a delta of (10,0) at
    /// zoom 2 adds (5,0) to the current panning before the bounded setter is applied.
    /// </summary>
    public virtual void PanCurrentMediaFrame(Vector deltaPan)
    {
      var frame = CurrentMediaFrame;

      if (frame == null)
      {
        return;
      }

      frame.SetBoundedPanning(((deltaPan / frame.Zoom) + frame.Panning));
    }

    /// <summary>
    /// Only volume slice projections scroll; for other frames, or with no current frame, nothing
    /// happens.
    /// </summary>
    public virtual void ScrollCurrentMediaFrame(double delta)
    {
      var volSliceFrame = CurrentMediaFrame as IMediaFrameVolSliceProjection;

      if (volSliceFrame == null)
      {
        return;
      }

      var clippingPlane = volSliceFrame.EffectiveSlice;
      var orientation = clippingPlane.U;
      clippingPlane = volSliceFrame.EffectiveSlice;
      // The cross product of the slice axes U and V is the slice normal, so delta moves the focus
      // point through the volume.
      var scrollDirection = Vector3D.CrossProduct(orientation, clippingPlane.V);

      var focusPosition = volSliceFrame.FocusPoint.Position + (delta * scrollDirection);
      var targetVol = volSliceFrame.Volume.Extent;

      // Only Z is checked, and the new focus must lie strictly inside the extent: with Z=0 and
      // SizeZ=100, a target at 99.5 is accepted and one at 100 is dropped. A move that leaves the
      // volume is dropped rather than clamped.
      if (!(focusPosition.Z < (targetVol.Z + targetVol.SizeZ)))
      {
        return;
      }

      if (!(focusPosition.Z > targetVol.Z))
      {
        return;
      }

      volSliceFrame.SetPosition(focusPosition);
    }

    /// <summary>
    /// The delta is added, not multiplied: zoom 1.5 with delta 0.25 asks for 1.75, then the bounded
    /// setter applies its limits.
    /// </summary>
    public virtual void ZoomCurrentMediaFrame(double delta)
    {
      var frame = CurrentMediaFrame;

      if (frame == null)
      {
        return;
      }

      frame.SetBoundedZoom(frame.Zoom + delta);
    }

    #endregion

    #region MediaWorkspace overrides

    /// <summary>
    /// Single throws unless exactly one frame has the requested view id. The render runs on a copy,
    /// adapted with FrameAdaptMode.None, whose mirroring annotations are forced visible with
    /// high-contrast icons.
    /// </summary>
    public override BitmapSource RenderExportableImageView(ExportableImageViewInfo viewInfo, Size desiredSize, VisualScaling overlayScalingFactor, out double? resolution)
    {
      var frame = MediaFrames.Single(f => f.Guid == viewInfo.ViewId);
      var copiedFrame = MediaFrameFactory.Copy(frame);
      MediaFrameHacks.UpdateDataFilterParameterAndFrameReferencesHack(frame, copiedFrame);

      copiedFrame.Adapt(FrameAdaptMode.None);
      copiedFrame.Annotations.OfType<IMirroringAnnotationModel>().ForEach(SetMirroringAnnotationToHighContrastUsage);

      // Without a renderer for the copy, resolution is set to null and null is returned, after a
      // warning.
      var renderer = RenderService.TryGetRenderer<IMediaFrameModelRenderer>(copiedFrame);
      if (renderer == null)
      {
        Logger?.Warn(string.Format("Cannot render frame for export view item: {0}.", viewInfo.ViewId));
        resolution = null;
        return null;
      }
      using (renderer)
      {
        double renderResolution;
        var result = renderer.Render(desiredSize, overlayScalingFactor, null, out renderResolution);
        // The result is 25.4 divided by the renderer's resolution, so a render resolution of 254
        // yields 0.1.
        resolution = 25.4 / renderResolution;

        return result;
      }
    }

    /// <summary>
    /// The old interaction is always unsubscribed. NoSpecificInteraction is never subscribed, so it
    /// cannot trigger InteractionFinished. ToList takes a snapshot before every frame is given the
    /// new interaction, including null.
    /// </summary>
    protected virtual void InteractionContextChanged(IInteraction oldInteraction, IInteraction newInteraction)
    {
      if (oldInteraction != null)
      {
        oldInteraction.InteractionFinished -= InteractionFinished;
      }

      if (newInteraction != null)
      {
        if (newInteraction is NoSpecificInteraction == false)
        {
          newInteraction.InteractionFinished += InteractionFinished;
        }
      }
      MediaFrames.ToList().ForEach(frame => frame.SetInteraction(newInteraction));
    }

    /// <summary>
    /// Writes the Clipping3DInteraction marker under the frame's MF type persistence id (version 1,
    /// value true), then the mapped clipping plane and rotation, each under its mapper's identifier
    /// and version. RestoreClippingPlane reads back the same "ClippingPlane" and "Rotation" keys,
    /// so names must stay in sync.
    /// </summary>
    protected virtual void StoreClippingPlane(ViewFocusState viewState, IMediaFrameVol3DModel frame)
    {
      viewState.AdditionalMetaData.SetValue("Clipping3DInteraction", frame.GetMFType().PersistenceID, 1, true);

      var clippingPlaneMetaData = OrientedRectangle.MetaDataMapper.Map(frame.ClippingPlane);
      viewState.AdditionalMetaData.SetValue("ClippingPlane", clippingPlaneMetaData.MapIdentifier, clippingPlaneMetaData.Version, clippingPlaneMetaData);

      var rotationMetaData = Rotation.Mapper.Map(frame.Rotation);
      viewState.AdditionalMetaData.SetValue("Rotation", rotationMetaData.MapIdentifier, rotationMetaData.Version, rotationMetaData);
    }

    protected virtual void RestoreClippingPlane(MetaObject metaData, IMediaFrameVol3DModel frame)
    {
      // Switching to Clipping3DInteraction first also pushes it to every frame through
      // InteractionContextChanged; only then are the stored plane and rotation applied.
      SetInteraction(new Clipping3DInteraction());

      var clippingPlaneMetaData = metaData.GetValue<MetaObject>("ClippingPlane", null);
      frame.ClippingPlane = OrientedRectangle.MetaDataMapper.Map<OrientedRectangle>(clippingPlaneMetaData);

      var rotationMetaData = metaData.GetValue<MetaObject>("Rotation", null);
      frame.Rotation = Rotation.Mapper.Map<Rotation>(rotationMetaData);
    }

    /// <summary>
    /// Runs after base.UpdateMedia. A medium without a root of type IMediaBaseModelRoot contributes
    /// a null patient.
    /// </summary>
    protected override void UpdateMedia()
    {
      IPatientModel[] patients = null;

      base.UpdateMedia();

      if (Media != null)
      {
        var media = Media.ToList();
        patients = media.Select(medium => (medium?.RootNode as IMediaBaseModelRoot)?.Patient).ToArray();
      }

      if (patients != null && patients.Any())
      {
        // The cast to Guid? makes a missing patient a distinct value: one medium of patient A plus
        // one without a patient gives {A, null}, a count of 2, and the assertion fails.
        Assertion.IsTrue(patients.Select(patientModel => (Guid?)patientModel?.Guid).Distinct().Count() <= 1,
                         "Media from multiple patients must not be contained in a single Sidexis workspace.");
      }
    }

    protected override IEnumerable<FrameRestorationResult> OnAfterFromDto(IEnumerable<FrameRestorationResult> frames)
    {
      // Every restored result passes through PerformFrameRestorationResultSelection, which may
      // change the frame type but always returns the same result object.
      return base.OnAfterFromDto(frames).Select(PerformFrameRestorationResultSelection);
    }

    /// <summary>
    /// Performs actions to manipulate the frame selection which is done by the base class after restoring
    /// own media containing dto in <see cref="MediaWorkspaceBase.FromDtos"/>.
    /// </summary>
    private FrameRestorationResult PerformFrameRestorationResultSelection(FrameRestorationResult frameRestorationResult)
    {
      // Guard
      if (frameRestorationResult == null || frameRestorationResult.HasError)
      {
        return frameRestorationResult;
      }

      var frame = frameRestorationResult.Frame;
      var type = frame.GetMFType();
      MFType typeOut;

      // Set other MF type
      if (MediaFrameTypeConfiguration.RequiresTypeConversion(type, out typeOut))
      {
        // The outcome of TryChangeMediaFrameType is not checked; the result is returned whether or
        // not the conversion succeeded.
        MediaFrameFactory.TryChangeMediaFrameType(frame, typeOut);
      }

      return frameRestorationResult;
    }

    #endregion

    /// <summary>
    /// A finished FreeLineDrawingInteraction stays active; any other finished interaction is
    /// replaced by NoSpecificInteraction, which also removes this handler from it.
    /// </summary>
    private void InteractionFinished(IInteraction interaction)
    {
      // Guard: ignore event if FreeLineDrawingInteraction is the finished one.
      if (interaction is FreeLineDrawingInteraction)
      {
        return;
      }

      SetInteraction(new NoSpecificInteraction());
    }

    #region Common Commands

    /// <summary>
    /// Guid.Parse throws FormatException if the view id is not a guid string. All returns true for
    /// a view with no commands, so the first command is always registered.
    /// </summary>
    private void RegisterCommonCommand(IOwsCommand command, string viewId)
    {
      // Commands of a view are registered under its id, which the layout keeps as a guid string.
      var id = Guid.Parse(viewId);
      // Avoid registration of a command twice
      if (OwsCommandManager.GetRegisteredCommands(id).All(registeredCommand => registeredCommand.Key != command.Key))
      {
        OwsCommandManager.RegisterCommand(command, id);
      }
    }

    private void UnRegisterCommonCommand(IOwsCommand command, string viewId)
    {
      // Commands of a view are registered under its id, which the layout keeps as a guid string.
      var id = Guid.Parse(viewId);
      // Avoid unregistering not existing commands
      if (OwsCommandManager.GetRegisteredCommands(id).Any(registeredCommand => registeredCommand.Key == command.Key))
      {
        OwsCommandManager.UnregisterCommand(command.Key, id);
      }
    }

    /// <summary>
    /// The three commands are registered in the order close, cancel, render; a repeated call for
    /// the same view adds nothing.
    /// </summary>
    protected void RegisterCommonCommands(LayoutableView view)
    {
      RegisterCommonCommand(_closeCurrentWorkspaceCommand, view.Id);

      RegisterCommonCommand(_cancelInteractionCommand, view.Id);

      RegisterCommonCommand(_renderCurrentMediaFrameToClipboardCommand, view.Id);
    }

    protected void UnregisterCommonCommands(LayoutableView view)
    {
      UnRegisterCommonCommand(_closeCurrentWorkspaceCommand, view.Id);

      UnRegisterCommonCommand(_cancelInteractionCommand, view.Id);

      UnRegisterCommonCommand(_renderCurrentMediaFrameToClipboardCommand, view.Id);
    }

    #endregion

    /// <summary>
    /// A null frame or media root is never shown. With ShowDeletedData set, deleted and hidden
    /// media are both shown; otherwise deleted or hidden media are not.
    /// </summary>
    protected bool ShallFrameBeDisplayed(IMediaFrameModel frame)
    {
      IMediaBaseModel mediaRoot = frame?.MediaRoot;

      if (mediaRoot == null)
      {
        return false;
      }

      if (MediaFilter.ShowDeletedData)
      {
        return true;
      }

      if (mediaRoot.IsDeleted)
      {
        return false;
      }

      return !mediaRoot.IsHidden;
    }

    /// <summary>
    /// Used only on export copies, so the mirroring annotation is visible in the exported image.
    /// </summary>
    private static void SetMirroringAnnotationToHighContrastUsage(IMirroringAnnotationModel mirroringAnnotationModel)
    {
      if (mirroringAnnotationModel == null)
      {
        return;
      }

      mirroringAnnotationModel.UseHighContrastIcons = true;
      mirroringAnnotationModel.IsHidden = false;
    }

    #region Common Commands implementation

    /// <summary>
    /// Cancels the running interaction, then returns to NoSpecificInteraction.
    /// CanExecuteCancelCommand blocks this while NoSpecificInteraction is already active.
    /// </summary>
    private void ExecuteCancelCommand(object dummy)
    {
      Interaction.Cancel();
      SetInteraction(new NoSpecificInteraction());
    }

    private bool CanExecuteCancelCommand(object dummy)
    {
      return !(Interaction is NoSpecificInteraction);
    }

    /// <summary>
    /// Without a current session only a warning is logged. The last open workspace is never closed;
    /// otherwise the current one is removed and the workflow shows the workspace that becomes
    /// current.
    /// </summary>
    private void ExecuteCloseCurrentWorkspaceCommand(object dummy)
    {
      var mediaSession = MediaSessionManager.CurrentMediaSession;

      if (mediaSession == null)
      {
        Logger.Warn("Closing current workspace by shortcut is not possible: MediaSessionManager.CurrentMediaSession is NULL");
        return;
      }

      if (mediaSession.OpenMediaWorkspaces.Count == 1)
      {
        return;
      }

      mediaSession.RemoveCurrentWorkspace();
      _showCurrentWorkspaceWorkflow.TryExecute();
    }

    /// <summary>
    /// Enabled whenever a current workspace exists; the one-workspace rule is applied only on
    /// execution.
    /// </summary>
    private bool CanExecuteCloseCurrentWorkspaceCommand(object dummy)
    {
      var mediaSession = MediaSessionManager?.CurrentMediaSession?.CurrentMediaWorkspace;
      return mediaSession != null;
    }

    /// <summary>
    /// Renders a copy of the current frame at the current frame's content size and places the
    /// bitmap on the clipboard.
    /// </summary>
    private void ExecuteRenderCurrentMediaFrameToClipboardCommand(object dummy)
    {
      var currentFrame = CurrentMediaFrame;
      if (currentFrame == null)
      {
        return;
      }
      var frameClone = MediaFrameFactory.Copy(currentFrame);
      var bitmap = RenderService.Render(frameClone, currentFrame.ContentSize);
      ClipboardHelper.CopyToClipboard(bitmap);
    }

    private bool CanExecuteRenderCurrentMediaFrameToClipboardCommand(object dummy)
    {
      return CurrentMediaFrame != null;
    }

    #endregion
  }
}
