/*
 * Maps an animated 3D position to the opacity of each coverflow item in the timeline view model's
 * current entry, so items fade out as they recede. Whenever Position changes, OnPropertyChanged
 * reads its Z as the scroll depth and compares it against each item's slot offset. The view model
 * must be set first or changes are ignored, and both spacing fields default to zero.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineAnimation
{
    public class FadeOutAnimatable : Animatable
    {
        /// <summary>
        /// Registered as a dependency property so it can be animated; changes to it go through
        /// OnPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("Position", typeof(Point3D), typeof(FadeOutAnimatable),
                new PropertyMetadata(new Point3D()));

        private TimelineViewModel _timelineViewModel;
        /// <summary>
        /// Spacing between consecutive item slots, used both to place items and to size the fade
        /// band.
        /// </summary>
        private double _distanceBetweenItems;
        /// <summary>
        /// Offset of the first item's slot, added to every item's position.
        /// </summary>
        private double _frontDistanceBetweenItems;

        public double DistanceBetweenItem
        {
            get { return _distanceBetweenItems; }
            set
            {
                _distanceBetweenItems = value;
            }
        }

        public double FrontDistanceBetweenItems
        {
            get { return _frontDistanceBetweenItems; }
            set
            {
                _frontDistanceBetweenItems = value;
            }
        }

        public TimelineViewModel TimelineViewModel
        {
            get { return _timelineViewModel; }
            set
            {
                _timelineViewModel = value;
            }
        }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>
        /// The position.
        /// </value>
        public Point3D Position
        {
            get { return (Point3D)GetValue(PositionProperty);}
            set { SetValue(PositionProperty, value); }
        }

        /// <summary>
        /// Recomputes every item's opacity from the new Z. Example with front 5, spacing 10 and Z
        /// 0: the visible wall is 30 and the invisible wall is 38. Item 3 sits at 35, so its
        /// opacity is 1 - 5/8 = 0.375.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == PositionProperty)
            {
                // Without a view model there are no items to fade, so the change is dropped.
                if (_timelineViewModel == null)
                    return;

                var position = (Point3D)e.NewValue;
                var offsetPoint = position.Z;

                for (var i = 0; i < _timelineViewModel.Current.CoverflowsCount; i++)
                {
                    var item = _timelineViewModel.Current.GetCoverflowAt(i) as ICoverflowViewModel;

                    var offset = _frontDistanceBetweenItems + (_distanceBetweenItems * i);
                    // Items up to three spacings beyond the current depth stay fully opaque.
                    var visibleWall = offsetPoint + (3 * _distanceBetweenItems);
                    // The fade band is 0.8 of one spacing deep, beyond the visible wall.
                    var invisibleWall = visibleWall + _distanceBetweenItems * 0.8;

                    if (offset <= visibleWall)
                    {
                        item.Opacity = 1;
                    }
                    else if (offset > visibleWall && offset < invisibleWall)
                    {
                        // Opacity falls linearly from 1 at the visible wall to 0 at the invisible
                        // wall.
                        item.Opacity = (1 - ((offset - visibleWall) / (invisibleWall - visibleWall)));
                    }
                    else if (offset >= invisibleWall)
                    {
                        item.Opacity = (0);
                    }
                }
            }
        }

        /// <summary>
        /// Freezable requires this factory to create the instances it uses for clones.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new FadeOutAnimatable();
        }
    }
}
