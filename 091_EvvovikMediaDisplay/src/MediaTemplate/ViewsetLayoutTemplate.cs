using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Size = System.Windows.Size;

namespace Evvovik.MediaDisplay.MediaTemplate
{
    public class ViewsetLayoutTemplate
    {
        private readonly ILogger _logger;
        private ViewsetDto _viewsetDto;

        public ViewsetLayoutTemplate(ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(GetType());
        }

        public ViewsetDto ViewsetDto
        {
            get => _viewsetDto;
            set
            {
                _viewsetDto = value;
            }
        }

        public void Layout(IEnumerable<IMediaFrameModel> frameList,
                           IEnumerable<IPlaceholderModel> placeholders,
                           IEnumerable<LayoutConstraint> constraints,
                           Size workspaceSize)
        {
            // Frames are changed in place, so the caller's frame objects receive the new layout.
            var frames = frameList as List<IMediaFrameModel> ?? frameList.ToList();

            // Step 1: Set all frames to fit the workspace size.
            foreach (var mediaFrame in frames)
            {
                mediaFrame.X = 0;
                mediaFrame.Y = 0;
                mediaFrame.Width = workspaceSize.Width;
                mediaFrame.Height = workspaceSize.Height;
                mediaFrame.Adapt(FrameAdaptMode.ConstrainToSource);
            }

            PostAdaptionLayout(frames, workspaceSize);
        }

        private void PostAdaptionLayout(List<IMediaFrameModel> frames, Size workspaceSize)
        {
            _logger.DebugFormat("Start PostAdaptionLayout for Viewset with workspaceSize {0}.", workspaceSize);

            // Without a viewset or view boxes, frames keep the fitted layout from step 1.
            if (ViewsetDto != null
                && ViewsetDto.ViewBoxes.Any())
            {
                _logger.DebugFormat(
                    "PostAdaptionLayout Viewboxes: {0} - Frames to Layout: {1}.",
                    ViewsetDto.ViewBoxes.Count,
                    frames.Count());

                // Step 2: Determine the scale factor using the entire viewset size,
                // not just the single viewbox.
                double scale = 1.0;
                double scaleX = workspaceSize.Width / ViewsetDto.TotalSize.Width;
                double scaleY = workspaceSize.Height / ViewsetDto.TotalSize.Height;
                // Using the smaller factor keeps the whole viewset inside the workspace. Example:
                // workspace 1000x500 and viewset 2000x500 give scaleX 0.5, scaleY 1.0, so scale
                // 0.5 and offset (0, 125).
                scale = Math.Min(scaleX, scaleY);

                // Step 3: Calculate the offsets for centering the viewset.
                Point offset = new Point(
                    (workspaceSize.Width - ViewsetDto.TotalSize.Width * scale) / 2,
                    (workspaceSize.Height - ViewsetDto.TotalSize.Height * scale) / 2);

                // Calculate an "image size" from the view boxes:
                Size imageSize = new Size(
                ViewsetDto.TotalSize.Width,
                ViewsetDto.TotalSize.Height);
                foreach (var vb in ViewsetDto.ViewBoxes)
                {
                    // Take the minimum width and height from all view boxes:
                    imageSize.Width = Math.Min(imageSize.Width, vb.Frame.Width);
                    // imageSize is the smallest box width and smallest box height, taken
                    // separately, so it may match no single view box.
                    imageSize.Height = Math.Min(imageSize.Height, vb.Frame.Height);
                }

                List<IMediaFrameModel> adaptedFrames = new List<IMediaFrameModel>(frames.Count());

                // Step 4: For each frame, find the corresponding viewbox (looked up via its MediaRoot)
                // and apply the same scale and offset. If none is found, give the frame a default size.
                // Frames are shifted so they do not lie on an already adapted frame.
                foreach (var frame in frames)
                {
                    // Frames without a MediaRoot keep the workspace-fitted size from step 1 and
                    // are never added to adaptedFrames, so they are ignored by the overlap check.
                    if (frame.MediaRoot == null) continue;

                    // Only the first view box for a given image is used if several share the same
                    // Guid.
                    var viewBox = ViewsetDto.ViewBoxes.FirstOrDefault(vb => vb.AssociatedImageGuid == frame.MediaRoot.Guid);

                    if (viewBox != null)
                    {
                        frame.X = viewBox.Frame.X * scale + offset.X;
                        frame.Y = viewBox.Frame.Y * scale + offset.Y;
                        frame.Width = viewBox.Frame.Width * scale;
                        frame.Height = viewBox.Frame.Height * scale;
                    }
                    else
                    {
                        // Fallback: Maintain the image’s aspect ratio.
                        frame.X = 0;
                        frame.Y = 0;
                        // The aspect comes from the size that Adapt produced in step 1; a zero
                        // height falls back to a square aspect so the division below cannot divide
                        // by zero.
                        double imageAspect = frame.Height > 0 ? frame.Width / frame.Height : 1;
                        if (imageAspect > 1)
                        {
                            // Landscape: Set height to computed image height and width to preserve aspect.
                            frame.Height = imageSize.Height * scale;
                            frame.Width = imageSize.Height * imageAspect * scale;
                        }
                        else
                        {
                            // Portrait: Set width to computed image width and height to preserve aspect.
                            frame.Width = imageSize.Width * scale;
                            // imageAspect cannot be zero here unless Width is zero, which would
                            // make this division infinite.
                            frame.Height = (imageSize.Width / imageAspect) * scale;
                        }
                    }

                    // Ensure no overlapping with already adapted frames.
                    while (adaptedFrames.Any(f => f.X == frame.X && f.Y == frame.Y))
                    {
                        frame.X += 30;
                    }

                    adaptedFrames.Add(frame);
                }
            }
        }
    }
}
