using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    /// <summary>
    /// One coverflow of the timeline: the items of one date, at a fixed index among the coverflows.
    /// </summary>
    public class CoverflowViewModel : NotifyPropertyChangedBase, ICoverflowViewModel
    {
        private readonly List<ITimelineItemViewModelBase> _items;
        private Color _lineColor;
        private string _dateDeltaLocalizedText;
        private double _opacity = 1.0;

        /// <param name="items">The items shown in this coverflow.</param>
        /// <param name="date">The date shared by the items.</param>
        /// <param name="position">Index of the coverflow in the timeline (0 = newest).</param>
        public CoverflowViewModel(IEnumerable<ITimelineItemViewModelBase> items, DateTime date, int position)
        {
            _items = items != null ? items.ToList() : new List<ITimelineItemViewModelBase>();
            Date = date;
            Position = position;
        }

        /// <inheritdoc />
        public event Action CoverflowLineColorChanged = delegate { };

        /// <inheritdoc />
        public event Action CoverflowOpacityChanged = delegate { };

        /// <inheritdoc />
        public IEnumerable<ITimelineItemViewModelBase> Items => _items;

        /// <inheritdoc />
        public DateTime Date { get; }

        /// <inheritdoc />
        public int Position { get; }

        /// <inheritdoc />
        public int TimelinePosition => Position;

        /// <inheritdoc />
        public Color LineColor
        {
            get => _lineColor;
            set
            {
                if (_lineColor == value)
                {
                    return;
                }

                _lineColor = value;
                RaisePropertyChanged(nameof(LineColor));
                CoverflowLineColorChanged();
            }
        }

        /// <inheritdoc />
        public string DateDeltaLocalizedText
        {
            get => _dateDeltaLocalizedText;
            set
            {
                if (_dateDeltaLocalizedText == value)
                {
                    return;
                }

                _dateDeltaLocalizedText = value;
                RaisePropertyChanged(nameof(DateDeltaLocalizedText));
            }
        }

        /// <inheritdoc />
        public double Opacity
        {
            get => _opacity;
            set
            {
                if (_opacity.Equals(value))
                {
                    return;
                }

                _opacity = value;
                RaisePropertyChanged(nameof(Opacity));
                CoverflowOpacityChanged();
            }
        }
    }
}
