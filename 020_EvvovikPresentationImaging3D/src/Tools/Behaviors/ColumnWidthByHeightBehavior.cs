using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using VelnoLin.Fundamentals.UI.Controls;

namespace Evvovik.Presentation.Imaging3D.Tools.Behaviors
{
    /// <summary>
    /// Sets the column width of the attached ResizableGrid 
    /// so that columnIndex column is as wide as its height.
    /// Only works when applied on a Grid that has 2 or more columns defined
    /// </summary>
    public class ColumnWidthByHeightBehavior : Behavior<ResizableGrid>
    {
        #region Constructors
        /// <summary>
        /// Empty constructor
        /// </summary>
        public ColumnWidthByHeightBehavior() { }
        #endregion

        #region Properties
        //additional optional scaling of width. default: square (1.0). Play with other values to make biggerl.
        public static readonly DependencyProperty WidthDivisionFactorProperty =
            DependencyProperty.Register("WidthDivisionFactor", typeof(double), typeof(ColumnWidthByHeightBehavior), new UIPropertyMetadata(1.0));

        public double WidthDivisionFactor
        {
            get { return (double)GetValue(WidthDivisionFactorProperty); }
            set { SetValue(WidthDivisionFactorProperty, value); }
        }

        public static readonly DependencyProperty ColumnIndexProperty =
            DependencyProperty.Register("ColumnIndex", typeof(int), typeof(ColumnWidthByHeightBehavior), new UIPropertyMetadata(0));

        public int ColumnIndex
        {
            get { return (int)GetValue(ColumnIndexProperty); }
            set { SetValue(ColumnIndexProperty, value); }
        }
        #endregion

        #region Protected methods
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += OnGridLoaded;
        }
        #endregion

        /// <summary>
        /// This runs only once, at the first Loaded, because the handler unsubscribes itself; later
        /// resizes do not recompute the widths.
        /// </summary>
        void OnGridLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (AssociatedObject == null) return;

            AssociatedObject.Loaded -= OnGridLoaded;

            // An index past the last column, or fewer than two columns, leaves the grid unchanged.
            if (ColumnIndex > AssociatedObject.ColumnDefinitions.Count - 1 || AssociatedObject.ColumnDefinitions.Count < 2) return;

            // we calculate the width of the column at ColumnIndex based on the height of the grid.
            double width = Math.Min(Math.Max(AssociatedObject.ActualHeight/WidthDivisionFactor, AssociatedObject.MinWidth), AssociatedObject.ActualWidth)
                / AssociatedObject.ActualWidth;

            // we calculate the width of the other columns based on the height of the grid.
            var otherColumnWidth = (1 - width) / (AssociatedObject.ColumnDefinitions.Count - 1);

            // every column is assigned an equal division of the remaining space
            for (int i = 0; i < AssociatedObject.ColumnDefinitions.Count; i++)
            {
                if (i != ColumnIndex)
                {
                    var tempColumDefinition = AssociatedObject.ColumnDefinitions[i];
                    // Each definition is removed and inserted again at the same index, so the grid
                    // picks up the new star width.
                    AssociatedObject.ColumnDefinitions.Remove(tempColumDefinition);
                    tempColumDefinition.Width = new GridLength(otherColumnWidth, GridUnitType.Star);
                    AssociatedObject.ColumnDefinitions.Insert(i, tempColumDefinition);
                }
            }

            var realColumnDefinition = AssociatedObject.ColumnDefinitions[ColumnIndex];
            // the actual column width is adjusted
            AssociatedObject.ColumnDefinitions.RemoveAt(ColumnIndex);
            realColumnDefinition.Width = new GridLength(width, GridUnitType.Star);
            AssociatedObject.ColumnDefinitions.Insert(ColumnIndex, realColumnDefinition);
        }
    }
}
