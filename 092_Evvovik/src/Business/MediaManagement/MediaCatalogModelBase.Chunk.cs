using System;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Tools.Types;

namespace Evvovik.Business.MediaManagement
{
    public abstract partial class MediaCatalogModelBase : NotifyPropertyChangedBase
    {
        /// <summary>Whether the catalog lists deleted media too (the media filter's setting).</summary>
        private static bool ShowDeletedData => VelnoLin.Business.MediaManagement.MediaFilter.ShowDeletedData;
    }

    /// <summary>
    /// Loads the part of a patient's media that a catalog shows.
    /// </summary>
    internal static class MediaSummaryGatewayChunkExtensions
    {
        /// <summary>
        /// The summaries of the patient's complete media, newest first: deleted media only when
        /// <paramref name="showDeleted"/> is set, and at most <paramref name="maxCount"/> of them
        /// (all when it is null).
        /// </summary>
        public static IMediaSummarySet GetSummaryChunk(this IMediaSummaryGateway gateway, Guid patientGuid, int? maxCount, bool showDeleted)
        {
            var summaries = gateway.GetSummarySetByPatientGuid(patientGuid).Summaries
                .Where(summary => showDeleted || !summary.IsDeleted)
                .OrderByDescending(summary => summary.CreationTimeStamp);
            return new MediaSummarySet(maxCount.HasValue ? summaries.Take(Math.Max(0, maxCount.Value)) : summaries);
        }
    }
}
