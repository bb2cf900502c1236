using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Evvovik.Business.MediaDisplay.MediaTemplate
{
    /// <summary>
    /// Packs items of given sizes into rows and fits the packed rows into a free area.
    /// </summary>
    internal static class LayoutMath
    {
        /// <summary>
        /// Places an item of the given size at the end of the last row when it still fits into the
        /// available width there; else it starts a new row below the lowest item so far. An item
        /// wider than the available width gets a row of its own. Rows are lists of item rectangles
        /// in placement order; the list of rows needs at least one (maybe empty) row.
        /// </summary>
        internal static void ArrangeItem(List<List<Rect>> rows, Size itemSize, Size availableSize)
        {
            if (rows == null)
            {
                throw new ArgumentNullException(nameof(rows));
            }

            if (rows.Count == 0)
            {
                rows.Add(new List<Rect>());
            }

            var lastRow = rows[rows.Count - 1];
            var rowTop = lastRow.Count > 0 ? lastRow.Min(rect => rect.Top) : Bottom(rows.Take(rows.Count - 1));
            var rowRight = lastRow.Count > 0 ? lastRow.Max(rect => rect.Right) : 0;

            if (lastRow.Count > 0 && rowRight + itemSize.Width > availableSize.Width)
            {
                lastRow = new List<Rect>();
                rows.Add(lastRow);
                rowTop = Bottom(rows.Take(rows.Count - 1));
                rowRight = 0;
            }

            lastRow.Add(new Rect(rowRight, rowTop, Math.Max(0, itemSize.Width), Math.Max(0, itemSize.Height)));
        }

        /// <summary>
        /// Scales all packed rectangles (sizes and positions) by one factor so that the area they
        /// cover fills the available size as far as its aspect ratio allows, shrinking or enlarging.
        /// Nothing changes when there are no items or they cover no area.
        /// </summary>
        internal static void FitItemsToFreeSpace(List<List<Rect>> rows, Size availableSize)
        {
            if (rows == null)
            {
                throw new ArgumentNullException(nameof(rows));
            }

            var all = rows.SelectMany(row => row).ToList();
            if (all.Count == 0)
            {
                return;
            }

            var usedWidth = all.Max(rect => rect.Right);
            var usedHeight = all.Max(rect => rect.Bottom);
            if (usedWidth <= 0 || usedHeight <= 0 || availableSize.Width <= 0 || availableSize.Height <= 0)
            {
                return;
            }

            var factor = Math.Min(availableSize.Width / usedWidth, availableSize.Height / usedHeight);
            foreach (var row in rows)
            {
                for (var i = 0; i < row.Count; i++)
                {
                    var rect = row[i];
                    row[i] = new Rect(rect.X * factor, rect.Y * factor, rect.Width * factor, rect.Height * factor);
                }
            }
        }

        private static double Bottom(IEnumerable<List<Rect>> rows)
        {
            var rects = rows.SelectMany(row => row).ToList();
            return rects.Count > 0 ? rects.Max(rect => rect.Bottom) : 0;
        }
    }
}
