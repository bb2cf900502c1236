/*
 * Internal border states; None is the zero value, so it is the default.
 */
namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline.Tools
{
    internal enum BrushBorderType { None, Selected, Previewed}
}
