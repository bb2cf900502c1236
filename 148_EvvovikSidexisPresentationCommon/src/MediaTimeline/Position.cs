/*
 * Internal enum with two sides; Right is first, so it is the default.
 */
namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    internal enum Position { Right, Left }
}
