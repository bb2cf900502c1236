using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.MediaBase
{
    /// <summary>
    /// Media summaries read together, in the order they were read; each medium once.
    /// </summary>
    public sealed class MediaSummarySet : IMediaSummarySet
    {
        public MediaSummarySet(IEnumerable<IMediaSummary> summaries)
        {
            if (summaries == null) throw new ArgumentNullException(nameof(summaries));

            var seen = new HashSet<Guid>();
            Summaries = summaries.Where(summary => summary != null && seen.Add(summary.Guid)).ToList();
        }

        public IReadOnlyList<IMediaSummary> Summaries { get; }

        /// <summary>
        /// The summaries of the media that are stored completely. A summary that does not tell its
        /// state (not read from a record) counts as complete.
        /// </summary>
        public IMediaSummarySet OnlyStateComplete()
        {
            return new MediaSummarySet(Summaries.Where(IsStateComplete));
        }

        internal static bool IsStateComplete(IMediaSummary summary)
        {
            return !(summary is MediaSummary mediaSummary) || mediaSummary.IsStateComplete;
        }
    }
}
