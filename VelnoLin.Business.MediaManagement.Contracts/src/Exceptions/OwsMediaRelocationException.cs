using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Business.MediaManagement.Contracts.Exceptions
{
    /// <summary>
    /// Thrown when media could not be relocated (moved to or from outsourced storage).
    /// </summary>
    public class OwsMediaRelocationException : OwsBaseException
    {
        public OwsMediaRelocationException(TypedMediaSummary mediaSummary, Exception innerException)
            : base($"Relocating the media {mediaSummary?.Guid} failed.", innerException)
        {
            MediaSummary = mediaSummary;
        }

        public TypedMediaSummary MediaSummary { get; }
    }
}
