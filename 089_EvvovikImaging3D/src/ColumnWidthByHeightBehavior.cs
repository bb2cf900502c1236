/*
 * Sizes one column of a ResizableGrid from the grid's height, once, when the grid first loads, and
 * splits the rest evenly among the other columns as star weights. The chosen column's share is
 * height divided by WidthDivisionFactor, held between MinWidth and ActualWidth, as a fraction of
 * ActualWidth.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using VelnoLin.Fundamentals.UI.Controls;

namespace Evvovik.Imaging3D
{
	public class ColumnWidthByHeightBehavior : Behavior<ResizableGrid>
	{
		public readonly static DependencyProperty WidthDivisionFactorProperty;

		public readonly static DependencyProperty ColumnIndexProperty;

		public double WidthDivisionFactor
		{
			get
			{
				return (double)GetValue(ColumnWidthByHeightBehavior.WidthDivisionFactorProperty);
			}
			set
			{
				base.SetValue(ColumnWidthByHeightBehavior.WidthDivisionFactorProperty, value);
			}
		}

		public int ColumnIndex
		{
			get
			{
				return (int)base.GetValue(ColumnWidthByHeightBehavior.ColumnIndexProperty);
			}
			set
			{
				base.SetValue(ColumnWidthByHeightBehavior.ColumnIndexProperty, value);
			}
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			// The sizing waits for Loaded because it needs the grid's ActualWidth and
			// ActualHeight.
			base.AssociatedObject.Loaded += OnGridLoaded;
		}

		private void OnGridLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			if (base.AssociatedObject == null)
			{
				return;
			}
			((FrameworkElement)base.AssociatedObject).Loaded -= OnGridLoaded;
			// The handler removed itself just above, so the sizing runs only on the first Loaded
			// event.
			int columnCount = base.AssociatedObject.ColumnDefinitions.Count;
			if (ColumnIndex > columnCount - 1)
			{
				return;
			}
			// With one column there are no others to share the remainder, and the division below
			// would divide by zero.
			if (columnCount < 2)
			{
				return;
			}
			double actualWidth = ((FrameworkElement)base.AssociatedObject).ActualWidth;
			// Example: height 300, factor 2, MinWidth 0, width 600 gives min(max(150, 0), 600) /
			// 600 = 0.25.
			double columnShare = Math.Min(Math.Max(((FrameworkElement)base.AssociatedObject).ActualHeight / WidthDivisionFactor, ((FrameworkElement)base.AssociatedObject).MinWidth), actualWidth) / actualWidth;
			// With 3 columns and a share of 0.25, each other column gets 0.375, so all weights sum
			// to 1.
			double otherShare = (1.0 - columnShare) / (double)(base.AssociatedObject.ColumnDefinitions.Count - 1);
			for (int index = 0; index < base.AssociatedObject.ColumnDefinitions.Count; index++)
			{
				if (index == ColumnIndex)
				{
					continue;
				}
				ColumnDefinition column = base.AssociatedObject.ColumnDefinitions[index];
				// Each column is taken out, given its new width and put back at the same index, so
				// the order stays the same.
				base.AssociatedObject.ColumnDefinitions.Remove(column);
				column.Width = new GridLength(otherShare, GridUnitType.Star);
				base.AssociatedObject.ColumnDefinitions.Insert(index, column);
			}
			ColumnDefinition sizedColumn = base.AssociatedObject.ColumnDefinitions[ColumnIndex];
			base.AssociatedObject.ColumnDefinitions.RemoveAt(ColumnIndex);
			sizedColumn.Width = new GridLength(columnShare, GridUnitType.Star);
			base.AssociatedObject.ColumnDefinitions.Insert(ColumnIndex, sizedColumn);
		}

		public ColumnWidthByHeightBehavior()
		{
		}

		static ColumnWidthByHeightBehavior()
		{
			// The defaults are a factor of 1.0, which sizes the column to the grid's height, and
			// column index 0.
			WidthDivisionFactorProperty = DependencyProperty.Register("WidthDivisionFactor", typeof(double), typeof(ColumnWidthByHeightBehavior), new UIPropertyMetadata(1.0));
			ColumnIndexProperty = DependencyProperty.Register("ColumnIndex", typeof(int), typeof(ColumnWidthByHeightBehavior), new UIPropertyMetadata(0));
		}
	}
}
