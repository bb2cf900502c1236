/*
 * Mutable holder that keeps the inputs for rendering one viewset together with the bitmap that
 * rendering produces, so they can be passed around as one object. Each property is a plain get and
 * set over its backing field with no checks. Nullable members can therefore be null, and the width
 * can be zero or negative.
 */
using System.Windows.Media.Imaging;
using VelnoLin.Data.Dto.Viewsets;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

#nullable enable

namespace Evvovik.Exposure.Common.Viewsets
{
    internal sealed class ViewsetRenderData
    {
        private IViewboxRenderStrategy? viewboxRenderStrategy;
        private ViewsetDto? viewset;
        /// <summary>
        /// The icon and preview flags are separate fields, and nothing here stops both from being
        /// true.
        /// </summary>
        private bool renderAsIcon;
        private bool renderAsPreview;
        /// <summary>
        /// Stays 0 until a caller sets it.
        /// </summary>
        private double desiredWidth;
        private BitmapSource? renderImage;

        public IViewboxRenderStrategy? ViewboxRenderStrategy
        {
            get
            {
                return this.viewboxRenderStrategy;
            }
            set
            {
                this.viewboxRenderStrategy = value;
            }
        }

        public ViewsetDto? Viewset
        {
            get { return this.viewset; }
            set
            {
                this.viewset = value;
            }
        }

        public bool RenderAsIcon
        {
            get { return this.renderAsIcon; }
            set
            {
                this.renderAsIcon = value;
            }
        }

        public bool RenderAsPreview
        {
            get { return this.renderAsPreview; }
            set
            {
                this.renderAsPreview = value;
            }
        }

        public double DesiredWidth
        {
            get { return this.desiredWidth; }
            set
            {
                this.desiredWidth = value;
            }
        }

        /// <summary>
        /// Backed by the renderImage field and stays null until a caller assigns the output.
        /// </summary>
        public BitmapSource? RenderedImage
        {
            get { return this.renderImage; }
            set
            {
                this.renderImage = value;
            }
        }
    }
}
