/*
 * Resizes and moves the light desk workspace's media frames and placeholders, and sets workspace
 * properties such as the layout template and logical names. Rescaling goes through the shared size
 * calculation in LightDeskWorkspaceModelSupporter, positions are clamped to non-negative values,
 * and each of these geometry changes clears AutoRequestLayout. ApplyViewFocusState takes the
 * selected frame, then in a call queued on Context checks that focus can be set and may switch the
 * frame type. It then copies zoom, display focus, interaction and 3D clipping state onto that
 * frame.
 */
using System;
using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;

namespace Evvovik.MediaDisplay.Model
{
    public partial class LightDeskWorkspaceModel
    {
        #region Layout rescaling methods

        private void RescaleMediaFrame(IMediaFrameModel frame, double delta)
        {
            if (frame is null)
            {
                return;
            }
            var aspectRatio = frame.Width / frame.Height;
            var minimumWidth = 140.0;
            var minimumHeight = 140.0;
            // The minimum keeps the frame's aspect ratio with 140 as its shorter side: a 200x100
            // frame (ratio 2) gets a 280x140 minimum, while a 100x200 frame (ratio 0.5) gets
            // 140x280.
            if (aspectRatio >= 1.0)
            {
                minimumWidth *= aspectRatio;
            }
            else
            {
                minimumHeight /= aspectRatio;
            }
            // Each side is raised to its minimum before rescaling, so the 200x100 frame is
            // rescaled from 280x140; larger frames keep their size.
            var width = Math.Max(minimumWidth, frame.Width);
            var height = Math.Max(minimumHeight, frame.Height);
            Size desiredSize = LightDeskWorkspaceModelSupporter.CalculateRescaledSize(new Size(width, height), delta);
            frame.Width = desiredSize.Width;
            frame.Height = desiredSize.Height;
            AutoRequestLayout = false;
        }

        /// <summary>
        /// Unlike media frames, placeholders get no minimum size and are rescaled from their
        /// current dimensions.
        /// </summary>
        private void RescalePlaceholder(IPlaceholderModel placeholder, double delta)
        {
            if (placeholder is null)
            {
                return;
            }
            Size desiredSize = LightDeskWorkspaceModelSupporter.CalculateRescaledSize(new Size(placeholder.Width, placeholder.Height), delta);
            placeholder.Width = desiredSize.Width;
            placeholder.Height = desiredSize.Height;
            AutoRequestLayout = false;
        }

        #endregion

        #region X/Y (re)positioning routines
        private void Position(IMediaFrameModel frame, double xPosition, double yPosition)
        {
            // Unlike rescaling, which silently ignores null, positioning throws when the frame is
            // null or not one of this workspace's MediaFrames.
            if (frame is null 
                || !MediaFrames.Contains(frame))
            {
                throw new OwsInvalidArgumentException("Parameter invalid", nameof(frame));
            }
            // Negative coordinates are clamped to zero, so a request for (-15, 40) places the
            // frame at (0, 40).
            frame.X = Math.Max(0.0, xPosition);
            frame.Y = Math.Max(0.0, yPosition);
            AutoRequestLayout = false;
        }

        private void Position(IPlaceholderModel placeholder, double xPosition, double yPosition)
        {
            if (placeholder == null || !Placeholders.Contains(placeholder))
            {
                throw new OwsInvalidArgumentException();
            }
            placeholder.X = Math.Max(0.0, xPosition);
            placeholder.Y = Math.Max(0.0, yPosition);
            AutoRequestLayout = false;
        }

        #endregion


        #region Method implementations for the IMediaWorkspaceModel interface

        public void SetPrototypeExternalDependency(IMediaWorkspacePrototypeExternalDependency externalDependency)
        {
            PrototypeExternalDependency = externalDependency;
        }

        public void SetLayoutTemplate(ILightDeskLayoutTemplateIdentifier layoutTemplateIdentifier)
        {
            // The provider's result is assigned without a check.
            var temp = LightDeskWorkspaceSupporter.LayoutTemplateProvider.GetLayoutTemplate(layoutTemplateIdentifier);
            LayoutTemplate = temp;
        }

        public void SetLogicalTypeName(string logicalTypeName, string logicalCategoryName)
        {
            this.LogicalTypeName = logicalTypeName;
            this.LogicalCategoryName = logicalCategoryName;
        }

        public void ApplyViewFocusState(ViewFocusState info)
        {
            // The frame is read before the queued call, and the caller does not wait for that call
            // because its task is discarded.
            IMediaFrameModel frame = SelectedMediaFrame;
            _ = Context.InvokeAsync(() =>
            {
                if (!PerformCanSetViewFocus(info))
                {
                    throw new OwsInvalidOperationException("Cannot restore finding view state.");
                }

                Logger.Info(string.Format("Restoring view focus state: {0}", info));

                // If the stored type name is not recognised, the mismatch is only logged and the
                // zoom and focus values are still applied to the frame with its current type.
                if (!Evvovik.Sidexis.Business.Common.Contracts.MediaFrame.MFTypes.TryGetByPersistenceID(info.DataTypeName, out var frameType))
                {
                    Logger.Info($"Could not restore media frame type from name: '{info.DataTypeName}'");
                }
                else if (frame.Type != frameType)
                {
                    ChangeFrameType(frame, frameType);
                    // SelectedMediaFrame is read again because ChangeFrameType may have put
                    // another frame in the selection.
                    frame = SelectedMediaFrame;
                }

                frame.Zoom = info.SavedZoomFactor;

                frame.DisplayFocus = info.DisplayFocus;
                
                // The interaction is reset first, so 3D clipping is only turned on again when the
                // saved metadata asks for it.
                this.SetInteraction(new NoSpecificInteraction());

                // Clipping is restored only when the metadata flag is true and the frame is a 3D
                // volume frame.
                if (info.AdditionalMetaData.GetValue<bool>("Clipping3DInteraction") && frame is IMediaFrameVol3DModel volume)
                {
                    SetClipping3DInteraction(info.IsClipping3DInteractionEnabled, volume);
                }
            });
        }


        #endregion
    }
}
