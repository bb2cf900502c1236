/*
 * Grid subclass whose measure and arrange overrides only pass through to the base layout, giving a
 * separate point to intercept layout passes.
 */
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace Evvovik.MediaDisplay
{
    public class DebuggingGrid : Grid
    {
        protected override Size MeasureOverride(Size constraint)
        {
            return base.MeasureOverride(constraint);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            return base.ArrangeOverride(arrangeSize);
        }
    }
}
