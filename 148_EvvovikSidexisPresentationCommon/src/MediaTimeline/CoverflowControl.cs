using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using VelnoLin.Tools.EventArguments;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    /// <summary>
    /// The 3D row of one coverflow (the images of one date) in the timeline scene. Builds an
    /// <see cref="ImagePresenterControl"/> per item of its <see cref="ICoverflowViewModel"/>, side by
    /// side at the depth of the coverflow's position, keeps their reflections in
    /// <see cref="MirrorControl"/> and hands the images' events on to the timeline container.
    /// </summary>
    public class CoverflowControl : UiElement3DCollection<ImagePresenterControl>, IDisposable
    {
        /// <summary>
        /// Horizontal distance between the centres of two neighbouring images.
        /// </summary>
        private const double ItemSpacing = ImagePresenterControl.SIZE * 1.1;

        private readonly List<ImagePresenterControl> _presenters = new List<ImagePresenterControl>();

        public CoverflowControl(ICoverflowViewModel coverflow)
        {
            Coverflow = coverflow ?? throw new ArgumentNullException(nameof(coverflow));
            DataContext = coverflow;
            MirrorControl = new CoverflowMirrorControl();

            var items = coverflow.Items.ToList();
            // The row is centred on x = 0, so the first image is on the left.
            double left = -(items.Count - 1) * ItemSpacing / 2.0;
            double depth = TimelineScene.GetCoverflowCoordinateForPosition(coverflow.Position);

            for (int index = 0; index < items.Count; index++)
            {
                var presenter = new ImagePresenterControl(items[index]);
                presenter.TranslateTransformation.OffsetX = left + index * ItemSpacing;
                presenter.TranslateTransformation.OffsetZ = depth;
                Attach(presenter);
                _presenters.Add(presenter);
                Children.Add(presenter);
                MirrorControl.Children.Add(presenter.MirrorControl);
            }
        }

        /// <summary>Raised when the mouse enters one of the images.</summary>
        public event Action ItemMouseEnterEvent = delegate { };

        /// <summary>Raised when the mouse leaves one of the images.</summary>
        public event Action ItemMouseLeaveEvent = delegate { };

        /// <summary>Raised when a mouse button goes down on an image.</summary>
        public event EventHandler<ImageItemInteractionEventArgs> ImageMouseDownEvent = delegate { };

        /// <summary>Raised when an image is clicked.</summary>
        public event Action<ImageItemInteractionEventArgs> ItemClickedEvent = delegate { };

        /// <summary>Raised when the summary of a hovered image is to be shown.</summary>
        public event EventHandler<ImageItemHoverEventArgs> ShowMediaSummaryEvent = delegate { };

        /// <summary>Raised when the shown summary is to be hidden.</summary>
        public event Action HideMediaSummaryEvent = delegate { };

        /// <summary>Raised when an image became selected and its summary is to stay shown.</summary>
        public event EventHandler<OwsItemSelectionChangedArgs<ITimelineItemViewModelBase>> FixMediaSummaryEvent = delegate { };

        /// <summary>The coverflow shown.</summary>
        public ICoverflowViewModel Coverflow { get; }

        /// <summary>The coverflow shown (as for a framework element's data context).</summary>
        public object DataContext { get; }

        /// <summary>The reflections of the images.</summary>
        public CoverflowMirrorControl MirrorControl { get; }

        /// <summary>The images whose item is selected, left to right.</summary>
        public IList<ImagePresenterControl> SelectedItems =>
            Children.Where(presenter => presenter.IsSelected).ToList();

        /// <summary>
        /// Removes all images and their reflections.
        /// </summary>
        public void Clear()
        {
            for (int index = Children.Count - 1; index >= 0; index--)
            {
                Children.RemoveAt(index);
            }

            MirrorControl.Clear();
        }

        /// <summary>
        /// Detaches from the images and disposes them.
        /// </summary>
        public void Dispose()
        {
            foreach (var presenter in _presenters)
            {
                Detach(presenter);
                presenter.Dispose();
            }

            _presenters.Clear();
        }

        private void Attach(ImagePresenterControl presenter)
        {
            presenter.MouseEnter += OnPresenterMouseEnter;
            presenter.MouseLeave += OnPresenterMouseLeave;
            presenter.ImageMouseDownEvent += OnImageMouseDown;
            presenter.ImageItemClickedEvent += OnImageItemClicked;
            presenter.ShowMediaSummaryEvent += OnShowMediaSummary;
            presenter.HideMediaSummaryEvent += OnHideMediaSummary;
            presenter.FixMediaSummaryEvent += OnFixMediaSummary;
        }

        private void Detach(ImagePresenterControl presenter)
        {
            presenter.MouseEnter -= OnPresenterMouseEnter;
            presenter.MouseLeave -= OnPresenterMouseLeave;
            presenter.ImageMouseDownEvent -= OnImageMouseDown;
            presenter.ImageItemClickedEvent -= OnImageItemClicked;
            presenter.ShowMediaSummaryEvent -= OnShowMediaSummary;
            presenter.HideMediaSummaryEvent -= OnHideMediaSummary;
            presenter.FixMediaSummaryEvent -= OnFixMediaSummary;
        }

        private void OnPresenterMouseEnter(object sender, MouseEventArgs e) => ItemMouseEnterEvent();

        private void OnPresenterMouseLeave(object sender, MouseEventArgs e) => ItemMouseLeaveEvent();

        private void OnImageMouseDown(object sender, ImageItemInteractionEventArgs e) => ImageMouseDownEvent(sender, e);

        private void OnImageItemClicked(object sender, ImageItemInteractionEventArgs e) => ItemClickedEvent(e);

        private void OnShowMediaSummary(object sender, ImageItemHoverEventArgs e) => ShowMediaSummaryEvent(sender, e);

        private void OnHideMediaSummary() => HideMediaSummaryEvent();

        private void OnFixMediaSummary(object sender, OwsItemSelectionChangedArgs<ITimelineItemViewModelBase> e) => FixMediaSummaryEvent(sender, e);
    }
}
