/*
 * Turns a control placed directly in a WPF Grid into a drag- and keyboard-driven splitter that
 * resizes the two neighbouring columns or rows. The effective axis and which pair of tracks to
 * change come from the ResizeDirection and ResizeBehavior properties, or, when these are left on
 * Auto/BasedOnAlignment, from the control's alignment and size. Mouse handlers capture the mouse
 * on press, turn each move into a pixel delta measured against the Grid, and pass it to
 * ResizeColumns or ResizeRows, which keep star and pixel track sizes consistent. A small nested
 * struct stops dragging after a refused resize until the pointer comes back past the last point
 * where a resize succeeded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VelnoLin.Fundamentals.UI.Controls.Extensions;

namespace VelnoLin.Fundamentals.UI.Controls
{
    /// <summary>
    /// Represents a simplified splitter that is supposed to be used within a <see cref="Grid"/>.
    /// </summary>
    public class SimpleGridSplitter : UserControl
    {
        #region Fields (6)

        /// <summary>
        /// Defaults to BasedOnAlignment; its change callback is shared with
        /// ResizeDirectionProperty, so changing either one recomputes the cursor.
        /// </summary>
        public static readonly DependencyProperty ResizeBehaviorProperty
            = DependencyProperty.Register("ResizeBehavior", typeof(GridResizeBehavior), typeof(SimpleGridSplitter),
                new FrameworkPropertyMetadata(GridResizeBehavior.BasedOnAlignment, OnResizeDirectionChanged));

        public static readonly DependencyProperty ResizeDirectionProperty
            = DependencyProperty.Register("ResizeDirection", typeof(GridResizeDirection), typeof(SimpleGridSplitter),
                new FrameworkPropertyMetadata(GridResizeDirection.Auto, OnResizeDirectionChanged));

        /// <summary>
        /// Pixels added to or removed from the first track for each arrow key press, 10 by default.
        /// </summary>
        public static readonly DependencyProperty KeyboardIncrementProperty
            = DependencyProperty.Register("KeyboardIncrement", typeof(double), typeof(SimpleGridSplitter),
                new FrameworkPropertyMetadata(10D, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        
        /// <summary>
        /// True from the left-button press until Reset; mouse moves are ignored while it is false.
        /// </summary>
        bool _dragging;
        /// <summary>
        /// Grid-relative point of the press or of the last move whose resize succeeded, so each
        /// delta covers only movement not yet applied.
        /// </summary>
        private Point _lastPosition;

        /// <summary>
        /// A mutable struct stored as a field: its methods update this field in place, whereas a
        /// copy in a local variable would drop those updates.
        /// </summary>
        private MouseInResizeRangeDetector _mouseInResizeRangeDetector;

        #endregion Fields

        #region Properties (3)

        public double KeyboardIncrement
        {
            get { return (double)GetValue(KeyboardIncrementProperty); }
            set { SetValue(KeyboardIncrementProperty, value); }
        }
        
        public GridResizeBehavior ResizeBehavior
        {
            get { return (GridResizeBehavior)GetValue(ResizeBehaviorProperty); }
            set { SetValue(ResizeBehaviorProperty, value); }
        }
        
        public GridResizeDirection ResizeDirection
        {
            get { return (GridResizeDirection)GetValue(ResizeDirectionProperty); }
            set { SetValue(ResizeDirectionProperty, value); }
        }

        #endregion Properties

        #region Methods (14)

        // Protected Methods (2) 

        protected override void OnKeyDown(KeyEventArgs args)
        {
            base.OnKeyDown(args);

            // Only the arrow keys on the effective axis are handled, and they are marked handled
            // even if the resize is refused; other keys are left to bubble.
            if (DetermineEffectiveResizeDirection() == GridResizeDirection.Columns)
            {
                switch (args.Key)
                {
                    case Key.Left:
                        ResizeColumns(GetGrid(), -KeyboardIncrement);
                        args.Handled = true;
                        break;

                    case Key.Right:
                        ResizeColumns(GetGrid(), KeyboardIncrement);
                        args.Handled = true;
                        break;
                }
            }
            else
            {
                switch (args.Key)
                {
                    case Key.Up:
                        ResizeRows(GetGrid(), -KeyboardIncrement);
                        args.Handled = true;
                        break;

                    case Key.Down:
                        ResizeRows(GetGrid(), KeyboardIncrement);
                        args.Handled = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Overridable hook run after either resize property changes; the base version only
        /// refreshes the cursor.
        /// </summary>
        protected virtual void OnResizeDirectionChanged(GridResizeDirection oldResizeDirection, GridResizeDirection newResizeDirection)
        {
            DetermineResizeCursor();
        }
        

        // Private Methods (12) 

        private static void OnResizeDirectionChanged(object dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            // The new direction is read from the current ResizeDirection property rather than from
            // the event arguments.
            var simpleGridSplitter = (SimpleGridSplitter)dependencyObject;
            var oldResizeDirection = (GridResizeDirection)args.OldValue;
            var newResizeDirection = simpleGridSplitter.ResizeDirection;

            simpleGridSplitter.OnResizeDirectionChanged(oldResizeDirection, newResizeDirection);
        }

        /// <summary>
        /// Explicit pair behaviors are returned as set. BasedOnAlignment derives the pair from the
        /// alignment on the effective axis: Top/Left resizes the previous and current tracks,
        /// Bottom/Right the current and next, and Center or Stretch the tracks on either side.
        /// </summary>
        private GridResizeBehavior DetermineEffectiveResizeBehavior()
        {
            if (ResizeBehavior == GridResizeBehavior.CurrentAndNext)
            {
                return GridResizeBehavior.CurrentAndNext;
            }

            if (ResizeBehavior == GridResizeBehavior.PreviousAndCurrent)
            {
                return GridResizeBehavior.PreviousAndCurrent;
            }

            if (ResizeBehavior == GridResizeBehavior.PreviousAndNext)
            {
                return GridResizeBehavior.PreviousAndNext;
            }

            if (DetermineEffectiveResizeDirection() == GridResizeDirection.Rows)
            {
                if (VerticalAlignment == VerticalAlignment.Top)
                {
                    return GridResizeBehavior.PreviousAndCurrent;
                }

                if (VerticalAlignment == VerticalAlignment.Bottom)
                {
                    return GridResizeBehavior.CurrentAndNext;
                }

                return GridResizeBehavior.PreviousAndNext;
            }

            if (HorizontalAlignment == HorizontalAlignment.Left)
            {
                return GridResizeBehavior.PreviousAndCurrent;
            }

            if (HorizontalAlignment == HorizontalAlignment.Right)
            {
                return GridResizeBehavior.CurrentAndNext;
            }

            return GridResizeBehavior.PreviousAndNext;
        }

        /// <summary>
        /// For Auto, a non-stretched horizontal alignment wins over a non-stretched vertical one;
        /// only when both stretch does the shape decide.
        /// </summary>
        private GridResizeDirection DetermineEffectiveResizeDirection()
        {
            if (ResizeDirection == GridResizeDirection.Rows)
            {
                return GridResizeDirection.Rows;
            }

            if (ResizeDirection == GridResizeDirection.Columns)
            {
                return GridResizeDirection.Columns;
            }

            if (HorizontalAlignment != HorizontalAlignment.Stretch)
            {
                return GridResizeDirection.Columns;
            }

            if (VerticalAlignment != VerticalAlignment.Stretch)
            {
                return GridResizeDirection.Rows;
            }

            // Taller-than-wide means a vertical bar that moves sideways, e.g. 5 wide by 200 high
            // gives Columns; a square also gives Columns.
            if (ActualWidth <= ActualHeight)
            {
                return GridResizeDirection.Columns;
            }

            return GridResizeDirection.Rows;
        }

        private void DetermineResizeCursor()
        {
            if (DetermineEffectiveResizeDirection() == GridResizeDirection.Columns)
            {
                Cursor = Cursors.SizeWE;
            }
            else
            {
                Cursor = Cursors.SizeNS;
            }
        }

        /// <summary>
        /// The logical Parent itself has to be the Grid; a splitter wrapped in another panel inside
        /// the Grid throws here.
        /// </summary>
        private Grid GetGrid()
        {
            var grid = Parent as Grid;

            if (grid == null)
            {
                throw new InvalidOperationException("SimpleGridSplitter only works when hosted in a Grid.");
            }

            return grid;
        }

        /// <summary>
        /// Ends a drag and re-enables resizing, so the next drag starts fresh even if the last one
        /// ended after a refused step.
        /// </summary>
        private void Reset()
        {
            ReleaseMouseCapture();
            _mouseInResizeRangeDetector.IsMouseInsideRange = true;
            _dragging = false;
        }

        /// <summary>
        /// Returns false and changes nothing when a track index falls outside the grid or the step
        /// would break a Min/Max width, which lets the mouse handler stop following the pointer.
        /// </summary>
        private bool ResizeColumns(Grid grid, double deltaX)
        {
            var effectiveResizeBehavior = DetermineEffectiveResizeBehavior();
            var currentColumn = Grid.GetColumn(this);

            int firstColumnIndex;
            int secondColumnIndex;

            // Example with the splitter in column 2: PreviousAndCurrent pairs columns 1 and 2,
            // PreviousAndNext pairs 1 and 3, CurrentAndNext pairs 2 and 3.
            if (effectiveResizeBehavior == GridResizeBehavior.PreviousAndCurrent)
            {
                firstColumnIndex = currentColumn - 1;
                secondColumnIndex = currentColumn;
            }
            else if (effectiveResizeBehavior == GridResizeBehavior.PreviousAndNext)
            {
                firstColumnIndex = currentColumn - 1;
                secondColumnIndex = currentColumn + 1;
            }
            else
            {
                firstColumnIndex = currentColumn;
                secondColumnIndex = currentColumn + 1;
            }

            if (firstColumnIndex < 0 || secondColumnIndex >= grid.ColumnDefinitions.Count)
            {
                return false;
            }

            var firstColumn = grid.ColumnDefinitions[firstColumnIndex];
            var secondColumn = grid.ColumnDefinitions[secondColumnIndex];

            var isFirstStar = firstColumn.Width.GridUnitType == GridUnitType.Star;
            var isSecondStar = secondColumn.Width.GridUnitType == GridUnitType.Star;

            var firstWidth = firstColumn.ActualWidth;
            var secondWidth = secondColumn.ActualWidth;

            // A step that breaks a limit is refused outright rather than clamped: with MinWidth
            // 50, width 55 and delta -10, nothing moves.
            if (firstWidth + deltaX > firstColumn.MaxWidth)
            {
                return false;
            }

            if (firstWidth + deltaX < firstColumn.MinWidth)
            {
                return false;
            }

            if (secondWidth - deltaX > secondColumn.MaxWidth)
            {
                return false;
            }

            if (secondWidth - deltaX < secondColumn.MinWidth)
            {
                return false;
            }

            var newFirstWidth = firstWidth + deltaX;
            var newSecondWidth = secondWidth - deltaX;

            // Both width changes sit between BeginInit and EndInit, and every return after this
            // point first calls EndInit.
            grid.BeginInit();

            // Star columns share the grid width left over after every non-star column's actual
            // width, and their star values divide that area.
            double starSum = 0;
            double starAreaWidth = grid.ActualWidth;

            if (isFirstStar || isSecondStar)
            {
                foreach (var column in grid.ColumnDefinitions)
                {
                    if (column.Width.GridUnitType == GridUnitType.Star)
                    {
                        starSum += column.Width.Value;
                    }
                    else
                    {
                        starAreaWidth -= column.ActualWidth;
                    }
                }
            }

            // Star values are rewritten so the first column gets its new pixel share and the
            // second gives up exactly the stars the first gained, leaving the star total
            // unchanged.
            if (isFirstStar && isSecondStar)
            {
                if (starAreaWidth < 1.0)
                {
                    grid.EndInit();
                    return false;
                }

                var oldFirstStarValue = firstColumn.Width.Value;
                // Example: columns 1*, 5px, 1* in a 305px grid give starSum 2 and area 300;
                // dragging 30px makes the first 180px, so 2*180/300 = 1.2 stars and the second
                // becomes 1-1.2+1 = 0.8.
                var newFirstStarValue = Math.Max(0, starSum * newFirstWidth / starAreaWidth);

                firstColumn.Width = new GridLength(newFirstStarValue, GridUnitType.Star);
                secondColumn.Width = new GridLength(Math.Max(0, secondColumn.Width.Value - newFirstStarValue + oldFirstStarValue),
                    GridUnitType.Star);
            }
            else if (isFirstStar)
            {
                // The pixel column shrinks by delta, so the star area grows by delta; the other
                // star columns must keep the area left after the first column's new width.
                var newStarAreaWidth = starAreaWidth + secondWidth - newSecondWidth;

                // If no other star column shares the area, the remainder is 0 and the star value
                // is left alone so that column simply absorbs the change.
                if (newStarAreaWidth - newFirstWidth >= 1.0)
                {
                    // Example: 1*, 1*, 100px in 400px; the second star column grows from 150 to
                    // 170 while the pixel column drops to 80, so the area is 320, the other star
                    // column keeps 150 and the new value is 1*170/150 ≈ 1.13.
                    var newFirstStarValue = Math.Max(0,
                        (starSum - firstColumn.Width.Value) * newFirstWidth / (newStarAreaWidth - newFirstWidth));
                    firstColumn.Width = new GridLength(newFirstStarValue, GridUnitType.Star);
                }

                secondColumn.Width = new GridLength(newSecondWidth, GridUnitType.Pixel);
            }
            else
            {
                firstColumn.Width = new GridLength(newFirstWidth, GridUnitType.Pixel);

                if (isSecondStar)
                {
                    // Mirror of the star-then-pixel case: the first column becomes a fixed pixel
                    // width and the second star value is chosen so the remaining star columns keep
                    // their size.
                    var newStarAreaWidth = starAreaWidth + firstWidth - newFirstWidth;

                    if (newStarAreaWidth - newSecondWidth >= 1.0)
                    {
                        var newSecondStarValue = Math.Max(0,
                            (starSum - secondColumn.Width.Value) * newSecondWidth / (newStarAreaWidth - newSecondWidth));
                        secondColumn.Width = new GridLength(newSecondStarValue, GridUnitType.Star);
                    }
                }
                else
                {
                    secondColumn.Width = new GridLength(newSecondWidth, GridUnitType.Pixel);
                }
            }

            grid.EndInit();

            return true;
        }

        /// <summary>
        /// Same algorithm as ResizeColumns applied to row heights, with the same refusal rules and
        /// EndInit on every exit after BeginInit.
        /// </summary>
        private bool ResizeRows(Grid grid, double deltaY)
        {
            var effectiveResizeBehavior = DetermineEffectiveResizeBehavior();
            var currentRow = Grid.GetRow(this);
            
            int firstRowIndex;
            int secondRowIndex;

            if (effectiveResizeBehavior == GridResizeBehavior.PreviousAndCurrent)
            {
                firstRowIndex = currentRow - 1;
                secondRowIndex = currentRow;
            }
            else if (effectiveResizeBehavior == GridResizeBehavior.PreviousAndNext)
            {
                firstRowIndex = currentRow - 1;
                secondRowIndex = currentRow + 1;
            }
            else
            {
                firstRowIndex = currentRow;
                secondRowIndex = currentRow + 1;
            }

            if (firstRowIndex < 0 || secondRowIndex >= grid.RowDefinitions.Count)
            {
                return false;
            }

            var firstRow = grid.RowDefinitions[firstRowIndex];
            var secondRow = grid.RowDefinitions[secondRowIndex];

            var isFirstStar = firstRow.Height.GridUnitType == GridUnitType.Star;
            var isSecondStar = secondRow.Height.GridUnitType == GridUnitType.Star;

            var firstHeight = firstRow.ActualHeight;
            var secondHeight = secondRow.ActualHeight;

            if (firstHeight + deltaY > firstRow.MaxHeight)
            {
                return false;
            }

            if (firstHeight + deltaY < firstRow.MinHeight)
            {
                return false;
            }

            if (secondHeight - deltaY > secondRow.MaxHeight)
            {
                return false;
            }

            if (secondHeight - deltaY < secondRow.MinHeight)
            {
                return false;
            }

            var newFirstHeight = firstHeight + deltaY;
            var newSecondHeight = secondHeight - deltaY;

            grid.BeginInit();

            double starSum = 0;
            double starAreaHeight = grid.ActualHeight;

            if (isFirstStar || isSecondStar)
            {
                foreach (var row in grid.RowDefinitions)
                {
                    if (row.Height.GridUnitType == GridUnitType.Star)
                    {
                        starSum += row.Height.Value;
                    }
                    else
                    {
                        starAreaHeight -= row.ActualHeight;
                    }
                }
            }

            if (isFirstStar && isSecondStar)
            {
                if (starAreaHeight < 1.0)
                {
                    grid.EndInit();
                    return false;
                }

                var oldFirstStarValue = firstRow.Height.Value;
                var newFirstStarValue = Math.Max(0, starSum * newFirstHeight / starAreaHeight);

                firstRow.Height = new GridLength(newFirstStarValue, GridUnitType.Star);
                secondRow.Height = new GridLength(Math.Max(0, secondRow.Height.Value - newFirstStarValue + oldFirstStarValue),
                    GridUnitType.Star);
            }
            else if (isFirstStar)
            {
                var newStarAreaHeight = starAreaHeight + secondHeight - newSecondHeight;

                if (newStarAreaHeight - newFirstHeight >= 1.0)
                {
                    var newFirstStarValue = Math.Max(0,
                        (starSum - firstRow.Height.Value) * newFirstHeight / (newStarAreaHeight - newFirstHeight));
                    firstRow.Height = new GridLength(newFirstStarValue, GridUnitType.Star);
                }

                secondRow.Height = new GridLength(newSecondHeight, GridUnitType.Pixel);
            }
            else
            {
                firstRow.Height = new GridLength(newFirstHeight, GridUnitType.Pixel);

                if (isSecondStar)
                {
                    var newStarAreaHeight = starAreaHeight + firstHeight - newFirstHeight;

                    if (newStarAreaHeight - newSecondHeight >= 1.0)
                    {
                        var newSecondStarValue = Math.Max(0,
                            (starSum - secondRow.Height.Value) * newSecondHeight / (newStarAreaHeight - newSecondHeight));
                        secondRow.Height = new GridLength(newSecondStarValue, GridUnitType.Star);
                    }
                }
                else
                {
                    secondRow.Height = new GridLength(newSecondHeight, GridUnitType.Pixel);
                }
            }

            grid.EndInit();

            return true;
        }

        /// <summary>
        /// Refreshes the cursor on entry so it matches any alignment or size change since the
        /// properties were last set.
        /// </summary>
        private void UserControl_MouseEnter(object sender, MouseEventArgs args)
        {
            DetermineResizeCursor();
        }

        /// <summary>
        /// Capturing keeps move and release events coming to the splitter after the pointer leaves
        /// its thin area; focusing lets the arrow keys work right after a click.
        /// </summary>
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs args)
        {
            CaptureMouse();
            // Measured against the Grid, not the splitter, because the splitter itself moves as
            // the tracks resize and would shift its own coordinates.
            _lastPosition = args.GetPosition(GetGrid());
            Focus();
            _dragging = true;
        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs args)
        {
            Reset();
        }

        private void UserControl_MouseMove(object sender, MouseEventArgs args)
        {
            if (!_dragging)
            {
                return;
            }

            // Ends the drag if the button is found released here, in case the button-up event
            // never reached this control.
            if (args.LeftButton == MouseButtonState.Released)
            {
                Reset();
                return;
            }

            GridResizeDirection resizeDirection = DetermineEffectiveResizeDirection();
            Grid grid = GetGrid();

            var lastPos = args.GetPosition(grid);
            double mousePosition;
            double delta;

            if (resizeDirection == GridResizeDirection.Columns)
            {
                // Only the coordinate on the effective axis matters; the other one is ignored.
                delta = lastPos.X - _lastPosition.X;
                mousePosition = lastPos.X;
            }
            else
            {
                delta = lastPos.Y - _lastPosition.Y;
                mousePosition = lastPos.Y;
            }

            // While the pointer is past the point where the last resize was refused, moves are
            // ignored so the splitter waits for the cursor to come back.
            if (!_mouseInResizeRangeDetector.UpdateIsMouseInsideRange(mousePosition))
            {
                return;
            }

            bool resized;

            if (resizeDirection == GridResizeDirection.Columns)
            {
                resized = ResizeColumns(grid, delta);
            }
            else
            {
                resized = ResizeRows(grid, delta);
            }

            // The reference point moves only on success, so after a refusal the next delta is
            // still measured from the last applied position.
            if (resized)
            {
                _mouseInResizeRangeDetector.UpdateRecentResizePosition(mousePosition, delta);
                _lastPosition = lastPos;
            }
            else
            {
                // Marks the pointer as out of range; resizing resumes once it crosses back over
                // the last successful position.
                _mouseInResizeRangeDetector.IsMouseInsideRange = false;
            }
        }

        #endregion Methods

        /// <summary>
        /// Starts with range off, recent position 0 and a non-positive direction, so on the first
        /// move any position at or above 0 turns range back on.
        /// </summary>
        private struct MouseInResizeRangeDetector
        {
            #region Fields (3)

            bool _isRecentResizeDirectionPositive;
            double _recentResizePosition;
            bool _isMouseInsideRange;


            #endregion Fields

            #region Properties (1)

            internal bool IsMouseInsideRange
            {
                get => _isMouseInsideRange;
                set
                {
                    _isMouseInsideRange = value;
                }
            }

            #endregion Properties

            #region Other Methods (2)

            /// <summary>
            /// Records where and in which direction the last applied resize happened; these are the
            /// values used for the crossing check.
            /// </summary>
            internal void UpdateRecentResizePosition(double position, double delta)
            {
                // A delta that AlmostEqual treats as zero keeps the earlier record, so a still
                // move cannot flip the stored direction to negative.
                if (delta.AlmostEqual(0))
                {
                    return;
                }

                _recentResizePosition = position;
                _isRecentResizeDirectionPositive = delta > 0;
            }

            /// <summary>
            /// Returns true at once when in range; otherwise it stays false until the pointer is at
            /// or behind the last successful position, seen from the drag direction.
            /// </summary>
            internal bool UpdateIsMouseInsideRange(double position)
            {
                if (IsMouseInsideRange)
                {
                    return true;
                }

                // Example: the last successful resize was at 200 while dragging right and the
                // column hit its max; positions 230 or 201 stay out, 200 or 190 turn range on
                // again.
                if (_isRecentResizeDirectionPositive)
                {
                    if (position > _recentResizePosition)
                    {
                        return IsMouseInsideRange;
                    }
                }
                else
                {
                    if (position < _recentResizePosition)
                    {
                        return IsMouseInsideRange;
                    }
                }

                // Once the pointer has crossed back, range is turned on and stays on until the
                // next refused resize.
                IsMouseInsideRange = true;
                return IsMouseInsideRange;
            }

            #endregion Other Methods
        }
    }
}
