/*
 * Declares the three view modes a TimelineScene can take, nested in the partial user control.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public partial class TimelineScene : UserControl, INotifyPropertyChanged
    {
        public enum TimelineViewMode
        {
            SESSION_VIEW,
            MEDIA_VIEW,
            /// <summary>
            /// An uninitialized field of this enum defaults to SESSION_VIEW (value zero), not
            /// INITIAL.
            /// </summary>
            INITIAL
        }
    }
}
