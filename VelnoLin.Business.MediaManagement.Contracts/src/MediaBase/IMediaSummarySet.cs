using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// A set of media summaries read together.
    /// </summary>
    public interface IMediaSummarySet
    {
        IReadOnlyList<IMediaSummary> Summaries { get; }

        IMediaSummarySet OnlyStateComplete();
    }
}
