using System.Linq;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public partial class TimelineContainer
    {
        /// <summary>
        /// True when one of the coverflows shown holds <paramref name="item"/>.
        /// </summary>
        public bool ContainsItem(ITimelineItemViewModelBase item)
        {
            return item != null && Data != null && Data.Any(coverflow => coverflow.Items != null && coverflow.Items.Contains(item));
        }
    }
}
