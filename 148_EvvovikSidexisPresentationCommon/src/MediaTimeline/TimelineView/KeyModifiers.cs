/*
 * Not a flags enum: Ctrl and Shift are separate values, and None is the default.
 */
namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineView
{
    public enum KeyModifiers { None, Ctrl, Shift }
}
