namespace Evvovik.Reporting
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// This grid is used to display findings.
    /// The findings are arranged in columns, index 0 to Columns-1 in the first row, index Columns to 2*Columns-1 in the second row, etc.
    /// </summary>
    public class FindingGrid : Grid
    {
        private readonly Brush _alternatingLineColor;

        /// <summary>
        /// Defaults to one column; changing the value rebuilds the column definitions.
        /// </summary>
        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register(@"Columns", typeof(int), typeof(FindingGrid), new PropertyMetadata(1, ColumnsChanged));

        public static readonly DependencyProperty IndexProperty =
            DependencyProperty.RegisterAttached(@"Index", typeof(int), typeof(FindingGrid), new PropertyMetadata(0));

        public FindingGrid()
        {
            _alternatingLineColor = new SolidColorBrush(Color.FromRgb(238, 238, 238));
        }

        private static void ColumnsChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs columnsChangedEventArgs)
        {
            var findingGrid = dependencyObject as FindingGrid;
            if (findingGrid == null)
            {
                return;
            }

            findingGrid.ColumnDefinitions.Clear();
            var isFirstColumn = true;
            // For n columns this yields 2n-1 definitions, a 1* spacer between each pair of 8*
            // finding columns; 3 gives 8*|1*|8*|1*|8*.
            for (var i = 0; i < (int)columnsChangedEventArgs.NewValue; i++)
            {
                if (isFirstColumn)
                {
                    isFirstColumn = false;
                }
                else
                {
                    findingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                }

                findingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
            }
        }

        /// <summary>
        /// The number of columns in this Grid.
        /// </summary>
        public int Columns
        {
            get => (int)GetValue(ColumnsProperty);
            set => SetValue(ColumnsProperty, value);
        }

        public int Index
        {
            get => (int)GetValue(IndexProperty);
            set => SetValue(IndexProperty, value);
        }

        /// <summary>
        /// Dynamically changes the grid so the columns are filled.
        /// Each child is placed by its alternation index; with 3 columns the column definitions are
        ///     8*|1*|8*|1*|8*
        /// and the findings go into the 8* columns. Every second row gets the alternating line color.
        /// </summary>
        /// <param name="constraint">The available size.</param>
        /// <returns>The default Measure Override.</returns>
        protected override Size MeasureOverride(Size constraint)
        {
            var controls = Children.OfType<DependencyObject>().ToList();

            RowDefinitions.Clear();
            // Adds Count/Columns+1 rows, one spare when the count divides evenly: 6 children in 3
            // columns give 3 rows.
            for (var i = 0; i <= controls.Count / Columns; i++)
            {
                RowDefinitions.Add(new RowDefinition());
            }

            foreach (var control in controls)
            {
                // Position comes from the alternation index set by an ItemsControl, not from the
                // child's order in Children.
                var controlIndex = (int)control.GetValue(ItemsControl.AlternationIndexProperty);
                var row = controlIndex / Columns;
                control.SetValue(RowProperty, row);
                // Doubles the column so findings skip the spacer columns: index 4 with 3 columns
                // lands in row 1, grid column 2.
                control.SetValue(ColumnProperty, (controlIndex % Columns) * 2);
                // Even rows are white and odd rows gray, giving the alternating shading.
                control.SetValue(Control.BackgroundProperty, row%2 == 0 ? Brushes.White : _alternatingLineColor);
            }

            return base.MeasureOverride(constraint);
        }
    }
}
