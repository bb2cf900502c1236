/*
 * A Grid whose measure pass reports the whole available space as its desired size, so it expands
 * to fill its slot. When a dimension is unbounded, as inside a ScrollViewer or an auto-sized row,
 * it asks for 128 instead, capped by SceneExtensions.MaximumRenderSize.
 */
using log4net;
using Evvovik.Quatato.Visualization;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Quatato.UI
{
    public class ExpansiveGrid : Grid
    {
        public ExpansiveGrid()
        {
            // Interlocked keeps the numbers unique across threads; the first instance gets 1.
            _instanceNo = Interlocked.Increment(ref _instanceCount);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            return base.ArrangeOverride(arrangeSize);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            double height, width;

            // The children are still measured here so that arrange has desired sizes to work with.
            var retval = base.MeasureOverride(constraint);

            // For example, a constraint of (400, Infinity) yields (400, the lesser of 128 and the
            // maximum render height).
            if(Double.IsInfinity(constraint.Height))
            {
                height = 128;
                height = Math.Min(height, SceneExtensions.MaximumRenderSize.Height);
            }
            else
            {
                height = constraint.Height;
            }

            if (Double.IsInfinity(constraint.Width))
            {
                width = 128;
                width = Math.Min(width, SceneExtensions.MaximumRenderSize.Width);
            }
            else
            {
                width = constraint.Width;
            }

            return new Size(width, height);
        }


        static ExpansiveGrid()
        {
        }

        private static readonly ILog Logger = LogManager.GetLogger(typeof(ExpansiveGrid));

        private static int _instanceCount = 0;
        private readonly int _instanceNo;
    }
}
