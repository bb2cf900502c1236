/*
 * Lays out its children in a single line of cells, as columns when horizontal or rows when
 * vertical, with a thin splitter between each neighbouring pair. Callers fill the control's own
 * observable Children and definition collections, which hide the Grid ones. Any change to them or
 * to Orientation, and the Loaded event, calls DoUpdateLayout. That method clears the base Grid's
 * definitions and splitters and rebuilds them through ProcessLayout, with content cells at even
 * indexes and Auto-sized splitter cells at odd ones. After the first load, star sizes are
 * rewritten from measured sizes so the cells keep their current proportions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Markup;
using VelnoLin.Fundamentals.UI.Controls.Common;
using VelnoLin.Fundamentals.UI.Controls.Extensions;

namespace VelnoLin.Fundamentals.UI.Controls
{
    /// <summary>
    /// Directs XAML content into the hiding Children collection rather than Grid's own, so elements
    /// reach the base grid only through the rebuild in ProcessLayout.
    /// </summary>
    [ContentProperty("Children")]
    public class ResizableGrid : Grid
    {
        private readonly List<int> _columnsToRestore = new List<int>();
        /// <summary>
        /// Content elements in display order; ProcessLayout copies them into base.Children whenever
        /// the children are rebuilt.
        /// </summary>
        private readonly ObservableCollection<UIElement> _children = new ObservableCollection<UIElement>();
        /// <summary>
        /// Definitions for content cells only; the splitter cells between them exist only in the
        /// base collections.
        /// </summary>
        private readonly ObservableCollection<RowDefinition> _rowDefinitions = new ObservableCollection<RowDefinition>();
        private readonly ObservableCollection<ColumnDefinition> _columnDefinitions = new ObservableCollection<ColumnDefinition>();

        /// <summary>
        /// Only subscribes here; real layout work waits, because DoUpdateLayout returns early until
        /// IsLoaded is true and OnLoaded then runs the first full rebuild.
        /// </summary>
        public ResizableGrid()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = VerticalAlignment.Stretch;
            _children.CollectionChanged += OnChildrenChanged;
            _rowDefinitions.CollectionChanged += OnSizingCollectionChanged;
            _columnDefinitions.CollectionChanged += OnSizingCollectionChanged;
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Orientation of the grid
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set
            {
                SetValue(OrientationProperty, value);
            }
        }

        /// <summary>
        /// Minimum width of a column
        /// </summary>
        public double ColumnMinWidth
        {
            get { return (double)GetValue(ColumnMinWidthProperty); }
            set
            {
                SetValue(ColumnMinWidthProperty, value);
            }
        }

        /// <summary>
        /// Minimum height of a row
        /// </summary>
        public double RowMinHeight
        {
            get { return (double)GetValue(RowMinHeightProperty); }
            set
            {
                SetValue(RowMinHeightProperty, value);
            }
        }

        /// <summary>
        /// Children to the grid. Only add to this collection
        /// </summary>
        public ObservableCollection<UIElement> Children => _children;

        /// <summary>
        /// Row definitions
        /// </summary>
        public ObservableCollection<RowDefinition> RowDefinitions => _rowDefinitions;

        /// <summary>
        /// Column definitions
        /// </summary>
        public ObservableCollection<ColumnDefinition> ColumnDefinitions => _columnDefinitions;

        /// <summary>
        /// Default is Horizontal. A change rebuilds definitions and splitters but passes false, so
        /// existing content stays in base.Children and is only re-indexed.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(ResizableGrid),
                new UIPropertyMetadata(Orientation.Horizontal, (sender, eventArgs) =>
                {
                    ((ResizableGrid)sender).DoUpdateLayout(false);
                }));

        /// <summary>
        /// NaN default means CreateColumn applies no minimum width to any column.
        /// </summary>
        public static readonly DependencyProperty ColumnMinWidthProperty =
            DependencyPropertyUtil.Register<double, ResizableGrid>(sender => sender.ColumnMinWidth, double.NaN);

        public static readonly DependencyProperty RowMinHeightProperty =
            DependencyPropertyUtil.Register<double, ResizableGrid>(sender => sender.RowMinHeight, double.NaN);

        /// <summary>
        /// The splitter is 3 pixels thick across the resize axis, and PreviousAndNext makes a drag
        /// resize the content cells on both sides of it. An Orientation value other than the two
        /// handled throws.
        /// </summary>
        private static SimpleGridSplitter CreateSplitter(Orientation orientation)
        {
            if (orientation == Orientation.Horizontal)
            {
                return new SimpleGridSplitter
                {
                    Width = 3,
                    ResizeDirection = GridResizeDirection.Columns,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    Focusable = false,
                    ResizeBehavior = GridResizeBehavior.PreviousAndNext
                };
            }
            if (orientation == Orientation.Vertical)
            {
                return new SimpleGridSplitter
                {
                    Height = 3,
                    ResizeDirection = GridResizeDirection.Rows,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    Focusable = false,
                    ResizeBehavior = GridResizeBehavior.PreviousAndNext
                };
            }

            throw new Exception("Invalid orientation");
        }

        /// <summary>
        /// With childrenChanged true, base.Children is emptied too, so ProcessLayout re-adds every
        /// element in the order of Children. With false, content elements stay and only get fresh
        /// cell indexes.
        /// </summary>
        private void DoUpdateLayout(bool childrenChanged)
        {
            if (!IsLoaded)
            {
                return;
            }
            base.ColumnDefinitions.Clear();
            base.RowDefinitions.Clear();
            // ToList takes a copy first so removing items does not alter the collection being
            // enumerated.
            foreach (var splitter in base.Children.OfType<GridSplitter>().ToList())
            {
                base.Children.Remove(splitter);
            }
            if (childrenChanged)
            {
                base.Children.Clear();
            }
            if (Orientation == Orientation.Horizontal)
            {
                ProcessLayout(ColumnDefinitions, CreateColumn,
                    width => new ColumnDefinition { Width = width }, SetColumn,
                    base.ColumnDefinitions, CreateColumnSplitter, childrenChanged);
            }
            else
            {
                ProcessLayout(RowDefinitions, CreateRow,
                    height => new RowDefinition { Height = height }, SetRow,
                    base.RowDefinitions, CreateRowSplitter, childrenChanged);
            }
        }

        /// <summary>
        /// Shared by both axes; the delegates supply the column or row operations. Example with 3
        /// children and no definitions: cells become *, Auto, *, Auto, *; children go to 0, 2, 4
        /// and splitters to 1 and 3.
        /// </summary>
        private void ProcessLayout<T>
        (
            ICollection<T> sourceCellDefinitions, Action<T> addCellDefinitionToBase,
            Func<GridLength, T> createEmptyCellDefinition, Action<UIElement, int> setCellIndex,
            IEnumerable<T> baseCellDefinitions, Func<SimpleGridSplitter> createSplitter, bool childrenChanged
        )
        {
            if (sourceCellDefinitions.Any())
            {
                sourceCellDefinitions.ForEach((sourceCellDefinition, index) =>
                {
                    addCellDefinitionToBase(sourceCellDefinition);
                    // An Auto cell goes only between definitions, never after the last, so N
                    // definitions yield 2N−1 cells.
                    if (index + 1 < sourceCellDefinitions.Count)
                    {
                        addCellDefinitionToBase(createEmptyCellDefinition(GridLength.Auto));
                    }
                });
            }
            else
            {
                // With no caller definitions, each child gets an equal star cell.
                Children.ForEach((uiElement, index) =>
                {
                    addCellDefinitionToBase(createEmptyCellDefinition(new GridLength(1, GridUnitType.Star)));
                    if (index + 1 < Children.Count)
                    {
                        addCellDefinitionToBase(createEmptyCellDefinition(GridLength.Auto));
                    }
                });
            }
            Children.ForEach((uiElement, index) =>
            {
                // Doubling the position places content on even cells, skipping the splitter cells.
                setCellIndex(uiElement, index * 2);
                if (childrenChanged)
                {
                    // Detaches the element from this panel's own logical and visual tree, where
                    // AddUiElement may have attached it before load, so base.Children can take it
                    // as its child.
                    RemoveLogicalChild(uiElement);
                    RemoveVisualChild(uiElement);
                    base.Children.Add(uiElement);
                }
            });
            // Odd indexes are the Auto cells made above; each gets exactly one splitter.
            baseCellDefinitions.ForEach((baseCellDefinition, index) =>
            {
                if (index % 2 == 0)
                {
                    return;
                }
                var splitter = createSplitter();
                setCellIndex(splitter, index);
                base.Children.Add(splitter);
            });
        }

        /// <summary>
        /// Before loading, new elements are attached directly as logical and visual children,
        /// because the rebuild below returns at once until Loaded. Once loaded, every change clears
        /// base.Children and re-adds everything.
        /// </summary>
        private void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            if (!IsLoaded)
            {
                if (eventArgs.NewItems != null)
                {
                    eventArgs.NewItems.OfType<UIElement>().ForEach(AddUiElement);
                }
            }

            DoUpdateLayout(true);
        }

        private void AddUiElement(UIElement uiElement)
        {
            AddLogicalChild(uiElement);
            AddVisualChild(uiElement);
        }

        private void OnSizingCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            DoUpdateLayout(false);
        }

        private void OnLoaded(object sender, RoutedEventArgs eventArgs)
        {
            DoUpdateLayout(true);
            // Background priority runs this after the rebuilt layout has been measured, so
            // ActualWidth and ActualHeight hold real sizes. Example: star columns measured at 200
            // and 300 become 200* and 300*, keeping the same 2:3 split.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                var columns = base.ColumnDefinitions.Where(columnDef => columnDef.Width.IsStar).ToList();

                for (int i = 0; i < columns.Count; i++)
                {
                    columns[i].Width = new GridLength(columns[i].ActualWidth, GridUnitType.Star);
                }

                var rows = base.RowDefinitions.Where(rowDef => rowDef.Height.IsStar).ToList();

                for (int i = 0; i < rows.Count; i++)
                {
                    rows[i].Height = new GridLength(rows[i].ActualHeight, GridUnitType.Star);
                }
            }));
        }

        /// <summary>
        /// An even base count means this definition will sit at an even, content index. Splitter
        /// columns land at odd indexes and so get no minimum. The minimum is set on the caller's
        /// own ColumnDefinition object.
        /// </summary>
        private void CreateColumn(ColumnDefinition columnDefinition)
        {
            if (double.IsNaN(ColumnMinWidth))
            {
                base.ColumnDefinitions.Add(columnDefinition);
                return;
            }
            if (base.ColumnDefinitions.Count % 2 == 0)
            {
                columnDefinition.MinWidth = ColumnMinWidth;
            }
            base.ColumnDefinitions.Add(columnDefinition);
        }

        /// <summary>
        /// Uses the current Orientation, which is Horizontal whenever columns are being built.
        /// </summary>
        private SimpleGridSplitter CreateColumnSplitter()
        {
            return CreateSplitter(Orientation);
        }

        /// <summary>
        /// Same rule as CreateColumn: only rows landing at even, content indexes receive
        /// RowMinHeight, and NaN means no minimum.
        /// </summary>
        private void CreateRow(RowDefinition rowDefinition)
        {
            if (double.IsNaN(RowMinHeight))
            {
                base.RowDefinitions.Add(rowDefinition);
                return;
            }
            if (base.RowDefinitions.Count % 2 == 0)
            {
                rowDefinition.MinHeight = RowMinHeight;
            }
            base.RowDefinitions.Add(rowDefinition);
        }

        /// <summary>
        /// Uses the current Orientation, which is Vertical whenever rows are being built.
        /// </summary>
        private SimpleGridSplitter CreateRowSplitter()
        {
            return CreateSplitter(Orientation);
        }
    }
}
