using System.Windows;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline;

/// <summary>
/// Provides component resource key for used styles, brushes and datatemplates
/// </summary>
public abstract class TimelineComponentResourceKeys
{
    /// <summary>
    /// Describes the <see cref="ComponentResourceKey"/> for the brush used for the timeline workstation cards border.
    /// </summary>
    public static readonly ComponentResourceKey WorkstationCardBorderBrushKey = new(typeof(TimelineComponentResourceKeys), new object());

    /// <summary>
    /// Describes the <see cref="ComponentResourceKey"/> for the brush used for the timeline workstation cards background.
    /// </summary>
    public static readonly ComponentResourceKey WorkstationCardBackgroundBrushKey = new(typeof(TimelineComponentResourceKeys), new object());

    /// <summary>
    /// Describes the <see cref="ComponentResourceKey"/> for the control panel used to edit a timeline workstation cards.
    /// </summary>
    public static readonly ComponentResourceKey WorkstationControlPanelKey = new(typeof(TimelineComponentResourceKeys), new object());
}
