using System.Collections.Generic;
using System.Windows.Media;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline.Tools
{
    /// <summary>
    /// The brushes of a timeline image, one per border kind and per normal/mirrored (reflection) form.
    /// </summary>
    internal class BrushDictionary : Dictionary<(BrushBorderType BorderType, bool Mirrored), Brush>
    {
        /// <summary>
        /// The brush for the border kind and form, or null when the set holds none.
        /// </summary>
        public Brush TryGet(BrushBorderType borderType, bool mirrored)
        {
            return TryGetValue((borderType, mirrored), out var brush) ? brush : null;
        }
    }
}
