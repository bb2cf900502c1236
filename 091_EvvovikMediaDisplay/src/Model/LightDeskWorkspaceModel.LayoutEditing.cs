using System;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Exceptions;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;

namespace Evvovik.MediaDisplay.Model
{
    public partial class LightDeskWorkspaceModel
    {
        /// <summary>
        /// Factor between the visible size and the size a frame or placeholder gets when it is added at an anchor
        /// (the same factor as <see cref="DefaultFrameToVisibleSizeFactor"/>).
        /// </summary>
        protected static int ResizeFactor => DefaultFrameToVisibleSizeFactor;

        private LayoutEditing _layoutEditingInstance;

        /// <summary>
        /// Manual layout edits of the light desk; callers hold the process lock.
        /// </summary>
        private LayoutEditing _layoutEditing => _layoutEditingInstance ??= new LayoutEditing(this);

        /// <summary>
        /// Manual edits of the desk: moving, scaling and removing single elements and applying a layout template.
        /// Every manual edit switches automatic layout off, so later layout passes do not undo it.
        /// </summary>
        private sealed class LayoutEditing
        {
            private readonly LightDeskWorkspaceModel _model;

            public LayoutEditing(LightDeskWorkspaceModel model)
            {
                _model = model;
            }

            /// <summary>Removes the placeholder (selecting another element first if it is the current one) and requests a layout.</summary>
            public void Remove(IPlaceholderModel placeholder)
            {
                if (placeholder == null)
                    return;

                var itemsToRemove = new[] { placeholder };
                if (ReferenceEquals(_model.CurrentPlaceholder, placeholder))
                    _model.SelectElementOnRemove(itemsToRemove, placeholder);

                _model.PerformRemove(null, itemsToRemove);
                _model.PerformRequestLayout(false);
            }

            /// <summary>
            /// Rescales the frame by the relative <paramref name="delta"/>; the frame is first brought up to a minimum whose
            /// shorter side is 140 and which keeps the frame's aspect ratio.
            /// </summary>
            public void ScaleFrame(IMediaFrameModel frame, double delta)
            {
                if (frame == null)
                    return;

                var aspectRatio = frame.Width / frame.Height;
                var minimumWidth = 140.0;
                var minimumHeight = 140.0;
                if (aspectRatio >= 1.0)
                    minimumWidth *= aspectRatio;
                else
                    minimumHeight /= aspectRatio;

                var width = Math.Max(minimumWidth, frame.Width);
                var height = Math.Max(minimumHeight, frame.Height);
                Size desiredSize = LightDeskWorkspaceModelSupporter.CalculateRescaledSize(new Size(width, height), delta);
                frame.Width = desiredSize.Width;
                frame.Height = desiredSize.Height;
                _model.AutoRequestLayout = false;
            }

            /// <summary>Rescales the placeholder by the relative <paramref name="delta"/>.</summary>
            public void ScalePlaceholder(IPlaceholderModel placeholder, double delta)
            {
                if (placeholder == null)
                    return;

                Size desiredSize = LightDeskWorkspaceModelSupporter.CalculateRescaledSize(new Size(placeholder.Width, placeholder.Height), delta);
                placeholder.Width = desiredSize.Width;
                placeholder.Height = desiredSize.Height;
                _model.AutoRequestLayout = false;
            }

            /// <summary>Moves a frame of this workspace; negative coordinates are clamped to 0.</summary>
            public void SetFramePosition(IMediaFrameModel frame, double xPosition, double yPosition)
            {
                if (frame == null || !_model.MediaFrames.Contains(frame))
                    throw new OwsInvalidArgumentException("Parameter invalid", nameof(frame));

                frame.X = Math.Max(0.0, xPosition);
                frame.Y = Math.Max(0.0, yPosition);
                _model.AutoRequestLayout = false;
            }

            /// <summary>Moves a placeholder of this workspace; negative coordinates are clamped to 0.</summary>
            public void SetPlaceholderPosition(IPlaceholderModel placeholder, double xPosition, double yPosition)
            {
                if (placeholder == null || !_model.Placeholders.Contains(placeholder))
                    throw new OwsInvalidArgumentException();

                placeholder.X = Math.Max(0.0, xPosition);
                placeholder.Y = Math.Max(0.0, yPosition);
                _model.AutoRequestLayout = false;
            }

            /// <summary>Makes <paramref name="template"/> the desk's layout template (raising its change).</summary>
            public void ApplyLayoutTemplate(ILightDeskLayoutTemplate template)
            {
                _model.LayoutTemplate = template;
            }
        }
    }
}
