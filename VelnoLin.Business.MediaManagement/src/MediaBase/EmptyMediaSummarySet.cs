using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.MediaBase
{
    /// <summary>
    /// A media summary set without summaries, used while no patient is open.
    /// </summary>
    public sealed class EmptyMediaSummarySet : IMediaSummarySet
    {
        public IReadOnlyList<IMediaSummary> Summaries { get; } = new IMediaSummary[0];

        public IMediaSummarySet OnlyStateComplete() => this;
    }
}
