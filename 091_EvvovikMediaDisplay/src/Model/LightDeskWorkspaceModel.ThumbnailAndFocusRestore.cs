/*
 * Reacts to two workspace callbacks for the light desk: a regenerated frame thumbnail and a
 * restored view focus state. A regenerated thumbnail is logged and reported as a media change for
 * that frame's type. A focus restore selects a frame from FrameSupply, or keeps the current one,
 * according to the stored logical view type name and zoom. It then makes that frame current and
 * applies the stored ray to it. Unrecognised view types leave the workspace untouched.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Model;
using VelnoLin.Presentation.Model.Contracts;
using VelnoLin.Shell.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;
using Evvovik.MediaCompare.Resources;
using Evvovik.MediaDisplay.Resources;
using Evvovik.MediaDisplay.Resources.Properties;
using Evvovik.Sidexis.Business.Common;
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;
using Evvovik.Sidexis.Business.Common.Contracts.LightDesk;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using Evvovik.Sidexis.Presentation.Common;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.MediaDisplay.Model
{
	public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
	{
		#region crosscutting

		/// <summary>
		/// <see cref="DynamicMediaWorkspaceBase.OnMediaFrameThumbnailRegenerated"/>
		/// </summary>
		protected override void OnMediaFrameThumbnailRegenerated(IMediaFrameModel frame)
		{
			Logger?.Debug($"Regenerate thumbnail for the frame instance with GUID {frame.Guid}, model {frame}.");
			// GetMFType turns the frame into the media type that OnMediaChanged expects.
			OnMediaChanged(frame.GetMFType());
		}

		/// <summary>
		/// <see cref="DynamicMediaWorkspaceBase.OnViewFocusStateRestored"/>
		/// </summary>
		protected override void OnViewFocusStateRestored(ViewFocusState viewFocusState)
		{
			Logger.Debug($"OnViewFocusStateRestored() called, LogicalViewTypeName = {viewFocusState.LogicalViewTypeName}");

			switch (viewFocusState.LogicalViewTypeName)
			{
				case nameof(IVolume3DModel):
					// With a zoom below ZoomLimits.Middle the current frame stays. At exactly
					// Middle or above, the volume 3D model is used.
					var mf = viewFocusState.Zoom < ZoomLimits.Middle
						? CurrentMediaFrame
						: FrameSupply.GetVolume3DModel();

					ChangeMediaFrame(mf);

					break;

				case nameof(I3DShellModel):
					ChangeMediaFrame(FrameSupply.Get3DShellModel());

					break;

				// This uses <= where the volume case uses <, so a zoom equal to ZoomLimits.Middle
				// selects the maximized 2D frame here.
				case nameof(ICrossSectionsMediaFrameModel):
					// Multiple times. Each time the same instance
					// no reset, no initial "paging", only the next captured image

					var frame = viewFocusState.Zoom <= ZoomLimits.Middle
						? FrameSupply.GetTwoDImageFrameModel().Maximized()
						: FrameSupply.GetCrossSectionsMediaFrameModel();

					SetInteraction(null);

					// This runs while CurrentMediaFrame still refers to the outgoing frame, so
					// that the frame found in the representation tree is the one released.
					RepresentationTree
						.FirstTraverse(data => ReferenceEquals(data?.Frame, CurrentMediaFrame))
						.Map(data => data.Frame)
						.Do(OnMediaFrameReleased);

					ChangeMediaFrame(frame);

					// Refreshes only the nodes whose placeholder is the newly chosen frame.
					UpdateNodeData(n => ReferenceEquals(n?.Data?.Placeholder, frame));

					break;

				case nameof(ITwoDImageFrameModel):
					// Each time another new instance
					// If it's necessary to restore any view instance... Fillable...

					var twoDImageFrameModel = FrameSupply.GetTwoDImageFrameModel();

					ChangeMediaFrame(twoDImageFrameModel);

					// apply clipping planes
					RestoreClippingPlane(viewFocusState.AdditionalMetaData, twoDImageFrameModel);

					break;

				// The early return skips the SetDisplayFocus call below, so the current frame's
				// focus is not changed.
				default:
					// Nothing to do...
					return;
			}

			// trigger restoring zooming levels (etc.) and clipping planes
			CurrentMediaFrame.SetDisplayFocus(viewFocusState.SimpleRay);
		}

		#endregion
	}
}
