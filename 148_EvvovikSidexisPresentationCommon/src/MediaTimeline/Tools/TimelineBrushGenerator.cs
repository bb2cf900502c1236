using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline.Tools
{
    /// <summary>
    /// Builds the brushes the timeline paints its images with: the image brush of an item (its
    /// preview image, or a plain placeholder while there is none) and from it the variants with a
    /// selection or preview border and the mirrored form used for the reflection below the image.
    /// </summary>
    internal static class TimelineBrushGenerator
    {
        /// <summary>Size of the square the image and its border are drawn in.</summary>
        private const double TileSize = 100.0;

        /// <summary>Border thickness relative to <see cref="TileSize"/>.</summary>
        private const double BorderThickness = 6.0;

        private static readonly Brush PlaceholderBrush = Freeze(new SolidColorBrush(Color.FromRgb(0x50, 0x50, 0x50)));
        private static readonly Brush SelectedBorderBrush = Freeze(new SolidColorBrush(Color.FromRgb(0xF0, 0xA0, 0x00)));
        private static readonly Brush PreviewedBorderBrush = Freeze(new SolidColorBrush(Color.FromRgb(0xC8, 0xC8, 0xC8)));

        /// <summary>
        /// The image brush of an item: its preview image (a plain grey brush while there is none),
        /// mirrored top-down when <paramref name="mirrored"/>. With <paramref name="templateKey"/>
        /// the item is drawn through the data template of that resource key instead, when the
        /// application defines it.
        /// </summary>
        public static Brush Generate(ITimelineItemViewModelBase item, ImageSource previewImage, bool mirrored, string templateKey)
        {
            Brush brush = null;
            if (templateKey != null && item != null
                && Application.Current?.TryFindResource(templateKey) is DataTemplate template)
            {
                var presenter = new ContentPresenter { Content = item, ContentTemplate = template };
                presenter.Measure(new Size(TileSize, TileSize));
                presenter.Arrange(new Rect(0, 0, TileSize, TileSize));
                brush = new VisualBrush(presenter) { Stretch = Stretch.Uniform };
            }

            if (brush == null)
            {
                brush = previewImage != null
                    ? new ImageBrush(previewImage) { Stretch = Stretch.Uniform }
                    : PlaceholderBrush.CloneCurrentValue();
            }

            if (item != null)
            {
                brush.Opacity = item.Opacity;
            }

            if (mirrored)
            {
                brush.RelativeTransform = new ScaleTransform(1.0, -1.0, 0.5, 0.5);
            }

            return Freeze(brush);
        }

        /// <summary>
        /// The variant of <paramref name="brush"/> with the border of <paramref name="borderType"/>
        /// (none, selected or previewed), mirrored top-down when <paramref name="mirrored"/>; null when
        /// <paramref name="brush"/> is null.
        /// </summary>
        public static Brush Generate(Brush brush, bool mirrored, BrushBorderType borderType)
        {
            if (brush == null)
            {
                return null;
            }

            var group = new DrawingGroup();
            var tile = new Rect(0, 0, TileSize, TileSize);
            Brush borderBrush = GetBorderBrush(borderType);
            if (borderBrush != null)
            {
                group.Children.Add(new GeometryDrawing(borderBrush, null, new RectangleGeometry(tile)));
                tile.Inflate(-BorderThickness, -BorderThickness);
            }

            group.Children.Add(new GeometryDrawing(brush, null, new RectangleGeometry(tile)));

            var result = new DrawingBrush(group) { Stretch = Stretch.Fill, Opacity = brush.Opacity };
            if (mirrored)
            {
                result.RelativeTransform = new ScaleTransform(1.0, -1.0, 0.5, 0.5);
            }

            return Freeze(result);
        }

        /// <summary>
        /// All variants (each border kind, normal and mirrored) of <paramref name="brush"/>.
        /// </summary>
        public static BrushDictionary GenerateBrushSet(Brush brush)
        {
            var set = new BrushDictionary();
            foreach (BrushBorderType borderType in Enum.GetValues(typeof(BrushBorderType)))
            {
                set[(borderType, false)] = Generate(brush, false, borderType);
                set[(borderType, true)] = Generate(brush, true, borderType);
            }

            return set;
        }

        private static Brush GetBorderBrush(BrushBorderType borderType)
        {
            switch (borderType)
            {
                case BrushBorderType.Selected:
                    return SelectedBorderBrush;
                case BrushBorderType.Previewed:
                    return PreviewedBorderBrush;
                default:
                    return null;
            }
        }

        private static Brush Freeze(Brush brush)
        {
            // Frozen brushes can be used from the worker threads that prepare the images.
            if (brush.CanFreeze)
            {
                brush.Freeze();
            }

            return brush;
        }
    }
}
