/*
 * Lays out odontogram anatomic-region items in two rows. ListBoxItems whose content is an
 * OdontogramAnatomicRegion are grouped by the quadrant number taken from the region's logical
 * name. Quadrants 1 then 2 run left to right along the top row, and quadrants 4 then 3 along the
 * bottom row. Measure and arrange each repeat the same grouping independently, so any change to
 * quadrant order must be made in both.
 */
using VelnoLin.Fundamentals.UI.Controls.Odontogram.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace VelnoLin.Fundamentals.UI.Controls.Odontogram
{
    public class AnatomicRegionPanel : Panel
    {
        /// <summary>
        /// Gives each child a slot of the available width divided by the larger row's item count
        /// and half the available height. Reports the wider row's summed desired widths by twice
        /// the tallest child's height.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            base.MeasureOverride(availableSize);
            var quadrant1Children = new List<ListBoxItem>();
            var quadrant2Children = new List<ListBoxItem>();
            var quadrant3Children = new List<ListBoxItem>();
            var quadrant4Children = new List<ListBoxItem>();

            // Only ListBoxItem children take part. A ListBoxItem whose content is not a region, or
            // whose quadrant is outside 1 to 4, is still measured below but is left out of the row
            // sums and is never arranged.
            var children = this.Children.OfType<ListBoxItem>().ToList();
            foreach (ListBoxItem item in children)
            {
                var content = item.Content as OdontogramAnatomicRegion;
                if (content != null)
                {
                    var quadrantNumber = content.LogicalName.GetToothQuadrantNumber();
                    switch (quadrantNumber)
                    {
                        case 1:
                            quadrant1Children.Add(item);
                            break;
                        case 2:
                            quadrant2Children.Add(item);
                            break;
                        case 3:
                            quadrant3Children.Add(item);
                            break;
                        case 4:
                            quadrant4Children.Add(item);
                            break;
                    };
                }
            }
            // Despite the name, this is the item count of the fuller row. Example: 8 + 8 on top
            // and 7 + 8 below gives 16.
            int maxRowsPerColumn = Math.Max(quadrant1Children.Count + quadrant2Children.Count, quadrant3Children.Count + quadrant4Children.Count);
            if (maxRowsPerColumn == 0)
            {
                return new Size(0, 0);
            }
            var width = availableSize.Width;
            var height = availableSize.Height;
            // An infinite or NaN width is passed to the children unchanged, so they size to their
            // content. With 800 available and 16 items per row, each slot is 50 wide.
            if (!Double.IsPositiveInfinity(availableSize.Width) && !double.IsNaN(availableSize.Width))
            {
                width = Math.Floor(availableSize.Width / maxRowsPerColumn);
            }
            // Height is split in two because there are exactly two rows. For example, 300
            // available gives each child 150.
            if (!Double.IsPositiveInfinity(availableSize.Height) && !double.IsNaN(availableSize.Height))
            {
                height = Math.Floor(availableSize.Height / 2);
            }
            var size = new Size(width, height);
            foreach (ListBoxItem child in children)
            {
                child.Measure(size);
            }

            var DesizedMinWidth = 0.0;
            // Reaching this point means at least one region item exists, so the list is non-empty
            // and Last is safe. It yields the tallest measured child, which may be a ListBoxItem
            // outside any quadrant.
            var maxChildren = children.OrderBy(child => child.DesiredSize.Height).Last();
            double columnHeight = maxChildren.DesiredSize.Height;
            double columnWidth = 0.0;

            foreach (ListBoxItem child in quadrant1Children)
            {
                columnWidth += child.DesiredSize.Width;
            }
            foreach (ListBoxItem child in quadrant2Children)
            {
                columnWidth += child.DesiredSize.Width;
            }
            DesizedMinWidth = columnWidth;

            columnWidth = 0;
            // The bottom row starts with quadrant 4 so that it sits beneath quadrant 1, with
            // quadrant 3 sitting beneath quadrant 2.
            foreach (ListBoxItem child in quadrant4Children)
            {
                columnWidth += child.DesiredSize.Width;
            }
            foreach (ListBoxItem child in quadrant3Children)
            {
                columnWidth += child.DesiredSize.Width;
            }
            DesizedMinWidth = Math.Max(columnWidth, DesizedMinWidth);

            // Both rows share the tallest child's height, so the panel is two such rows tall.
            columnHeight *= 2;

            return new Size(DesizedMinWidth, columnHeight);
        }

        /// <summary>
        /// Positions come from the children's DesiredSize values set during measure, not from
        /// finalSize, so the items keep their measured sizes whatever room the panel is given.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var quadrant1Children = new List<ListBoxItem>();
            var quadrant2Children = new List<ListBoxItem>();
            var quadrant3Children = new List<ListBoxItem>();
            var quadrant4Children = new List<ListBoxItem>();
            double columnWidth = 0;
            double columnHeight = 0;

            var children = this.Children.OfType<ListBoxItem>().ToList();
            foreach (ListBoxItem item in children)
            {
                var content = item.Content as OdontogramAnatomicRegion;
                if (content != null)
                {
                    var quadrantNumber = content.LogicalName.GetToothQuadrantNumber();
                    switch (quadrantNumber)
                    {
                        case 1:
                            quadrant1Children.Add(item);
                            break;
                        case 2:
                            quadrant2Children.Add(item);
                            break;
                        case 3:
                            quadrant3Children.Add(item);
                            break;
                        case 4:
                            quadrant4Children.Add(item);
                            break;
                    };
                }
            }
            if (Math.Max(quadrant1Children.Count + quadrant2Children.Count, quadrant3Children.Count + quadrant4Children.Count) == 0)
            {
                return new Size(0, 0);
            }
            double maxRowWidth = 0;
            // Recomputes the row height exactly as measure did, so the row layout matches the
            // reported desired height.
            var maxChildren = children.OrderBy(child => child.DesiredSize.Height).Last();
            columnHeight = maxChildren.DesiredSize.Height;
            columnWidth = 0;

            foreach (ListBoxItem child in quadrant1Children)
            {
                child.Arrange(new Rect(new Point(columnWidth, 0), child.DesiredSize));
                columnWidth += child.DesiredSize.Width;
            }
            foreach (ListBoxItem child in quadrant2Children)
            {
                child.Arrange(new Rect(new Point(columnWidth, 0), child.DesiredSize));
                columnWidth += child.DesiredSize.Width;
            }
            maxRowWidth = columnWidth;
            columnWidth = 0;
            foreach (ListBoxItem child in quadrant4Children)
            {
                // The bottom row begins at a y equal to the tallest child's height, directly under
                // the top row.
                child.Arrange(new Rect(new Point(columnWidth, columnHeight), child.DesiredSize));
                columnWidth += child.DesiredSize.Width;
            }
            foreach (ListBoxItem child in quadrant3Children)
            {
                child.Arrange(new Rect(new Point(columnWidth, columnHeight), child.DesiredSize));
                columnWidth += child.DesiredSize.Width;
            }
            maxRowWidth = Math.Max(columnWidth, maxRowWidth);
            columnHeight *= 2;
            // Returns the size taken by the rows rather than finalSize. For example, a top row of
            // 16 items that are each 50 wide and at most 40 tall gives 800 by 80.
            return new Size(maxRowWidth, columnHeight);
        }
    }
}
