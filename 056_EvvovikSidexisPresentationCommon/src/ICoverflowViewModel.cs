using System;
using System.Collections.Generic;
using System.ComponentModel;
using Evvovik.Sidexis.Presentation.Common.Contracts.MediaTimeline;
using Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspace;

namespace Evvovik.Sidexis.Presentation.Common.Contracts
{
    /// <summary>
    /// Contract for one coverflow of the timeline: a group of timeline items sharing a date, with
    /// its own line color and opacity.
    /// </summary>
    public interface ICoverflowViewModel
    {
        event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised separately from PropertyChanged so views can restyle the line or fade the
        /// coverflow without parsing property names.
        /// </summary>
        event Action CoverflowLineColorChanged;
        event Action CoverflowOpacityChanged;

        IEnumerable<ITimelineItemViewModelBase> Items { get; }
        DateTime Date { get; }
        System.Windows.Media.Color LineColor { get; set; }
        /// <summary>
        /// Position of this coverflow within the timeline, used to order coverflows.
        /// </summary>
        int TimelinePosition { get; }
        /// <summary>
        /// Index of this coverflow in the timeline's coverflows (0 = newest); the timeline scene
        /// places the camera by it.
        /// </summary>
        int Position { get; }
        string DateDeltaLocalizedText { get; set; }
        double Opacity { get; set; }
    }
}
