using System.Windows;
using System.Windows.Media;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;

namespace VelnoLin.Presentation.Model.Extensions
{
    /// <summary>
    /// Finds the view that shows a media frame view model.
    /// </summary>
    public static class MediaFrameViewExtensions
    {
        /// <summary>
        /// The first element of type <typeparamref name="TView"/> below <paramref name="container"/> (in the visual
        /// tree) whose DataContext is <paramref name="viewModel"/>; null when none is shown there.
        /// </summary>
        public static TView GetMediaFrameView<TView>(this IMediaFrameViewModel viewModel, DependencyObject container)
            where TView : FrameworkElement
        {
            if (viewModel == null || container == null)
                return null;

            if (container is TView view && ReferenceEquals(view.DataContext, viewModel))
                return view;

            var count = VisualTreeHelper.GetChildrenCount(container);
            for (var i = 0; i < count; i++)
            {
                var found = viewModel.GetMediaFrameView<TView>(VisualTreeHelper.GetChild(container, i));
                if (found != null)
                    return found;
            }

            return null;
        }
    }
}
