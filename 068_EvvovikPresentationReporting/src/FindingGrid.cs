/*
 * Lays out children in a given number of content columns, with narrow spacer columns between them.
 * Each child is placed by its ItemsControl alternation index rather than by its order in Children,
 * and every other row is shaded. Changing Columns rebuilds the column definitions. Each measure
 * pass rebuilds the rows and reassigns Row, Column and Background on every child.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Presentation.Reporting
{
    public class FindingGrid : System.Windows.Controls.Grid
    {
        /// <summary>
        /// Defaults to 1; changes rebuild the column definitions through ColumnsChanged.
        /// </summary>
        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.Register(nameof(Columns), typeof(int),
                typeof(FindingGrid), new PropertyMetadata(1, ColumnsChanged));

        public static readonly DependencyProperty IndexProperty =
            DependencyProperty.RegisterAttached(nameof(Index), typeof(int), typeof(FindingGrid), new PropertyMetadata(0));

        private static void ColumnsChanged(System.Windows.DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs columnsChangedEventArgs)
        {
            var grid = dependencyObject as FindingGrid;

            if (grid == null)
            {
                return;
            }

            // Example: Columns = 3 gives widths 8*, 1*, 8*, 1*, 8*. The content columns are 0, 2
            // and 4, matching alternationIndex % Columns * 2 in MeasureOverride.
            grid.ColumnDefinitions.Clear();

            var first = true;
            for (var i = 0; i < (int)columnsChangedEventArgs.NewValue; i++)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star) });
                }
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new System.Windows.GridLength(8, System.Windows.GridUnitType.Star) });
            }
        }

        public int Columns
        {
            get { return (int)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }

        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            var children = Children.OfType<DependencyObject>().ToList();

            RowDefinitions.Clear();
            // Creates children.Count / Columns + 1 rows. For example, 7 children in 3 columns give
            // 3 rows; 6 children also give 3 rows, and the last one stays empty.
            for (var i = 0; i <= children.Count / Columns; i++)
            {
                RowDefinitions.Add(new RowDefinition());
            }

            foreach (var child in children)
            {
                // Position comes from the AlternationIndex that an ItemsControl assigns. Example:
                // index 4 with Columns 3 goes to row 1 and grid column 2, and since row 1 is odd
                // it gets the alternating brush.
                var alternationIndex = (int)child.GetValue(ItemsControl.AlternationIndexProperty);
                var rowIndex = alternationIndex / Columns;

                child.SetValue(Grid.RowProperty, rowIndex);
                child.SetValue(Grid.ColumnProperty, alternationIndex % Columns * 2);
                child.SetValue(Control.BackgroundProperty, rowIndex % 2 == 0 ? System.Windows.Media.Brushes.White : _alternatingLineColor);
            }

            return base.MeasureOverride(constraint);
        }

        /// <summary>
        /// Brush for odd-numbered rows; even rows get Brushes.White.
        /// </summary>
        private readonly System.Windows.Media.Brush _alternatingLineColor =
            new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(238, 238, 238));
    }
}
