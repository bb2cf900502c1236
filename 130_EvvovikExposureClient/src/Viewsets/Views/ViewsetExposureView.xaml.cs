/*
 * Code-behind that binds the view to its view model through DataContext. It forwards a double
 * click only when the pointer is over both the current instance and its selected item. On a double
 * click it hit-tests every visual under the mouse and keeps the FrameworkElements. It then
 * compares their data contexts by reference. It also reports a fixed settings category.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using VelnoLin.Shell.Contracts.Settings;
using Evvovik.Exposure.Client.Viewsets.ViewModels;
using Evvovik.Exposure.Common.Viewsets.Interfaces;

namespace Evvovik.Exposure.Client.Viewsets.Views
{
    /// <summary>
    ///     Interaction logic for ViewsetExposureView.xaml
    /// </summary>
    public partial class ViewsetExposureView : IPreferredSettings
    {
        /// <summary>
        /// A reused buffer that is cleared on each double click, so hits from earlier clicks never
        /// count.
        /// </summary>
        private readonly List<DependencyObject> _hitResults;

        public ViewsetExposureView(ViewsetExposureViewModel viewsetExposureViewModel)
        {
            _hitResults = new List<DependencyObject>();
            ViewModel = viewsetExposureViewModel;
            InitializeComponent();
        }

        public ViewsetExposureViewModel ViewModel
        {
            // A null DataContext gives null; a DataContext of another type throws
            // InvalidCastException.
            get => (ViewsetExposureViewModel)DataContext;

            set => DataContext = value;
        }

        private void HandleMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var context = ViewModel?.Instance;

            var contextItem = context?.SelectedViewsetItem;

            // Nothing happens without a view model, an instance or a selected item.
            if (contextItem == null)
            {
                return;
            }

            _hitResults.Clear();

            // A null filter together with Continue collects every visual under the point, not just
            // the topmost one.
            VisualTreeHelper.HitTest(this, null,
                result =>
                {
                    _hitResults.Add(result.VisualHit);
                    return HitTestResultBehavior.Continue;
                },
                new PointHitTestParameters(Mouse.GetPosition(this)));

            // Only FrameworkElements carry a DataContext, so other visuals are dropped.
            var items = _hitResults.OfType<FrameworkElement>().ToList();

            // Both checks must pass, so a double click outside the instance or on an unselected
            // item does nothing.
            if (items.Any(item => context == item.DataContext))
            {
                if (items.Any(item => contextItem == item.DataContext))
                {
                    ViewModel.PerformDoubleClick();
                }                
            }
        }

        public string PreferredCategory()
        {
            return "UiWorkspaceSelect_Exposure";
        }
    }
}
