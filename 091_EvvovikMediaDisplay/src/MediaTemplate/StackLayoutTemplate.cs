/*
 * Lays frames out as a diagonal cascade. Each frame is first set to fill the whole workspace and
 * adapted in COVERED mode. Then each is shifted 30 units further down and right than the one
 * before. All frames are scaled by one shared factor: the largest factor up to 1 that lets every
 * shifted frame fit, raised when needed so every frame is at least 140 by 140.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using System.Windows;

namespace Evvovik.MediaDisplay.MediaTemplate
{
    public class StackLayoutTemplate : ILightDeskLayoutTemplate
    {
        private readonly Size _minimumSize;

        public StackLayoutTemplate()
        {
            _minimumSize = new Size(140, 140);
        }

        public void Layout(IEnumerable<IMediaFrameModel> frameList, IEnumerable<IPlaceholderModel> placeholders,
            IEnumerable<LayoutConstraint> constraints, Size workspaceSize)
        {
            // Frames are changed in place, so an incoming List is reused without copying.
            var frames = frameList as List<IMediaFrameModel> ?? frameList.ToList();
            foreach (IMediaFrameModel frame in frames)
            {
                frame.X = 0;
                frame.Y = 0;
                frame.Width = workspaceSize.Width;
                frame.Height = workspaceSize.Height;
                // Adapt may change Width and Height, and the second pass works from the adapted
                // sizes.
                frame.Adapt(FrameAdaptMode.COVERED);
            }

            PostAdaptionLayout(frames, workspaceSize);
        }

        private void PostAdaptionLayout(List<IMediaFrameModel> frames, Size workspaceSize)
        {
            var index = 0;
            var scale = 1.0;
            var minimalScale = 0.0;
            foreach (IMediaFrameModel frame in frames)
            {
                // For example, at index 2 the margin is 60; with an 800-wide workspace and a
                // 1000-wide frame, the width fit is (800 - 60) / 1000 = 0.74.
                double margin = 10 * 3 * index;
                frame.X = margin;
                frame.Y = margin;
                var fitFactorByWidth = (workspaceSize.Width - margin) / frame.Width;
                var fitFactorByHeight = (workspaceSize.Height - margin) / frame.Height;
                scale = Math.Min(scale, Math.Min(fitFactorByWidth, fitFactorByHeight));

                var minimalFactorByWidth = _minimumSize.Width / frame.Width;
                var minimalFactorByHeight = _minimumSize.Height / frame.Height;
                // Taking the larger of the two ratios makes both sides reach 140. Taking the
                // maximum over all frames holds every frame to that minimum.
                minimalScale = Math.Max(minimalScale, Math.Max(minimalFactorByWidth, minimalFactorByHeight));
                index++;
            }

            // The minimum wins over the fit, so with a small workspace the scaled frames can
            // extend past it. For example, a fit of 0.1 and a minimum of 0.14 give 0.14.
            scale = Math.Max(scale, minimalScale);
            foreach (IMediaFrameModel frame in frames)
            {
                frame.Width *= scale;
                frame.Height *= scale;
            }
        }
    }
}
