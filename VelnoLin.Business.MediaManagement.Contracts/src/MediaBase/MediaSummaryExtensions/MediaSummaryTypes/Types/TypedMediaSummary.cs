using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types
{
    /// <summary>
    /// A media summary in a media summary tree, typed by the kind of medium.
    /// </summary>
    public class TypedMediaSummary
    {
        public TypedMediaSummary(IMediaSummary summary)
        {
            Summary = summary ?? throw new ArgumentNullException(nameof(summary));
        }

        public IMediaSummary Summary { get; }

        public Guid Guid => Summary.Guid;

        public Guid? PatientGuid => Summary.PatientGuid;

        public bool IsOutsourced => Summary.IsOutsourced;

        /// <summary>
        /// Where the medium was outsourced to; <see cref="MediaOutsourcingInfo.None"/> when the summary
        /// carries no such info.
        /// </summary>
        public MediaOutsourcingInfo GetOutsourcingInfo()
        {
            return (Summary as IMediaSummaryOutsourcing)?.OutsourcingInfo ?? MediaOutsourcingInfo.None;
        }
    }
}
