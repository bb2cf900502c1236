/*
 * Keeps the grid's column widths and the gray-scale view model's relative min and max values in
 * step in both directions. A data-context change resizes the columns through ResetGridSplitter, or
 * defers this to Loaded via _isUpdateNeeded, because ActualWidth is still zero before layout. A
 * splitter drag reads the widths back and sends them to the view model as fractions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GrayScaleEditorViewModel = Evvovik.GrayScaleEditor.ViewModels.GrayScaleEditorViewModel;

namespace Evvovik.GrayScaleEditor.Views
{
    internal sealed partial class GrayScaleAdjuster
    {
        private bool _isUpdateNeeded;

        public GrayScaleEditorViewModel ViewModel
        {
            get => DataContext as GrayScaleEditorViewModel;
            set => DataContext = value;
        }

        private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.Property.Name != "DataContext")
            {
                return;
            }

            if (!IsLoaded)
            {
                _isUpdateNeeded = true;
            }
            else
            {
                ResetGridSplitter();
            }
        }

        private void HandleDragDelta(object sender, RoutedEventArgs e)
        {
            var columnDefinitions = grdGrayValueAdjuster.ColumnDefinitions;
            // Each side's extra width beyond its column minimum is used. ResetGridSplitter sets
            // star factors equal to pixel widths, so Width.Value reads as pixels.
            var leftWidth = columnDefinitions[1].Width.Value - columnDefinitions[1].MinWidth;
            var rightWidth = columnDefinitions[columnDefinitions.Count - 2].Width.Value - columnDefinitions[columnDefinitions.Count - 2].MinWidth;
            var leftPercent = leftWidth / grdGrayValueAdjuster.ActualWidth;
            // Example: ActualWidth 400, left extra 100 and right extra 80 give 0.25 and
            // (400-80)/400 = 0.8.
            var rightPercent = (grdGrayValueAdjuster.ActualWidth - rightWidth) / grdGrayValueAdjuster.ActualWidth;

            ViewModel?.ApplyRelativeValues(leftPercent, rightPercent);
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            if (_isUpdateNeeded)
            {
                ResetGridSplitter();
                _isUpdateNeeded = false;
            }
        }

        private void ResetGridSplitter()
        {
            var viewModel = ViewModel;
            if (viewModel == null)
            {
                // With no view model, every column gets an equal share.
                foreach (var columnDefinition in grdGrayValueAdjuster.ColumnDefinitions)
                {
                    columnDefinition.Width = new GridLength(1d, GridUnitType.Star);
                }

                return;
            }

            // Example: ActualWidth 400, RelativeMaxValue 0.25, RelativeMinValue 0.8 give 13, 100,
            // 80, 11. The insert below adds 400-204 = 196 at index 2, giving five columns.
            var widths = new List<double>
                         {
                             13d,
                             Math.Max(GrayScaleEditorDefinitions.MinimumWidth, viewModel.RelativeMaxValue * grdGrayValueAdjuster.ActualWidth),
                             Math.Max(GrayScaleEditorDefinitions.MinimumWidth, grdGrayValueAdjuster.ActualWidth - viewModel.RelativeMinValue * grdGrayValueAdjuster.ActualWidth),
                             11d
                         };
            widths.Insert(2, Math.Max(GrayScaleEditorDefinitions.QuadrupledMinimumWidth, grdGrayValueAdjuster.ActualWidth - widths.Sum()));

            // Min keeps a grid with fewer than five columns from being indexed past its end.
            for (var i = 0; i < Math.Min(widths.Count, grdGrayValueAdjuster.ColumnDefinitions.Count); i++)
            {
                grdGrayValueAdjuster.ColumnDefinitions[i].Width = new GridLength(widths[i], GridUnitType.Star);
            }
        }
    }
}
