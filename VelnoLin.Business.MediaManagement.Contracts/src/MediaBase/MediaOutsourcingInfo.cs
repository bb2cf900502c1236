using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Where an outsourced medium was moved to, as its record says: the volume or folder, the file
    /// name there, the path of the medium's file in the media storage and when it was moved.
    /// </summary>
    public class MediaOutsourcingInfo
    {
        /// <summary>
        /// The info of a summary that carries none (all values unset).
        /// </summary>
        public static readonly MediaOutsourcingInfo None = new MediaOutsourcingInfo(null, null, null, null);

        public MediaOutsourcingInfo(string outsourcingVolume, string outsourcedFile, string mediaFilePath, DateTime? outsourcedDate)
        {
            OutsourcingVolume = outsourcingVolume;
            OutsourcedFile = outsourcedFile;
            MediaFilePath = mediaFilePath;
            OutsourcedDate = outsourcedDate;
        }

        public string OutsourcingVolume { get; }

        public string OutsourcedFile { get; }

        public string MediaFilePath { get; }

        public DateTime? OutsourcedDate { get; }
    }

    /// <summary>
    /// A media summary that carries the outsourcing info of its record.
    /// </summary>
    public interface IMediaSummaryOutsourcing
    {
        MediaOutsourcingInfo OutsourcingInfo { get; }
    }
}
