using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Tools.MediaFileIO
{
    /// <summary>One directory record of a DICOMDIR (0004,1220 item).</summary>
    public class DicomDirectoryRecord
    {
        /// <summary>Record type (0004,1430), e.g. "PATIENT", "STUDY", "SERIES", "IMAGE".</summary>
        public string RecordType { get; set; }

        /// <summary>Referenced file id (0004,1500), its components joined with a backslash; null if none.</summary>
        public string ReferencedFileId { get; set; }

        /// <summary>SeriesInstanceUID (0020,000E) of SERIES records.</summary>
        public string SeriesInstanceUid { get; set; }

        /// <summary>Manufacturer (0008,0070), if the record carries it.</summary>
        public string Manufacturer { get; set; }
    }

    /// <summary>SOP classes, DICOMDIR records and references of a read DICOM file.</summary>
    public partial class DicomReader
    {
        private static readonly HashSet<string> RelevantSopClasses = new HashSet<string>
        {
            "1.2.840.10008.5.1.4.1.1.1",       // CR
            "1.2.840.10008.5.1.4.1.1.1.1",     // DX for presentation
            "1.2.840.10008.5.1.4.1.1.1.1.1",   // DX for processing
            "1.2.840.10008.5.1.4.1.1.1.3",     // intra-oral x-ray for presentation
            "1.2.840.10008.5.1.4.1.1.1.3.1",   // intra-oral x-ray for processing
            "1.2.840.10008.5.1.4.1.1.7",       // secondary capture
            "1.2.840.10008.5.1.4.1.1.7.2",     // multi-frame grayscale byte SC (single frame files)
            "1.2.840.10008.5.1.4.1.1.7.3",     // multi-frame grayscale word SC (single frame files)
            "1.2.840.10008.5.1.4.1.1.7.4",     // multi-frame true colour SC (single frame files)
            "1.2.840.10008.5.1.4.1.1.77.1.4"   // VL photographic image
        };

        /// <summary>The SOP class (0008,0016, or the meta header's 0002,0002) is one of the 2D image classes the single-image import handles.</summary>
        public bool IsRelevantSop()
        {
            var sopClass = _dataset.GetString(0x0008, 0x0016) ?? _dataset.GetString(0x0002, 0x0002);
            return sopClass != null && RelevantSopClasses.Contains(sopClass);
        }

        /// <summary>All pixel data (every frame).</summary>
        public byte[] ByteRawDataSlicesAt()
        {
            return ByteImage();
        }

        /// <summary>The directory records of a DICOMDIR in file order; empty for other files.</summary>
        public IList<DicomDirectoryRecord> GetDirectoryRecords()
        {
            var items = _dataset.Get(0x0004, 0x1220)?.Items;
            if (items == null)
                return new List<DicomDirectoryRecord>();
            return items.Select(item => new DicomDirectoryRecord
            {
                RecordType = item.GetString(0x0004, 0x1430),
                ReferencedFileId = item.GetString(0x0004, 0x1500),
                SeriesInstanceUid = item.GetString(0x0020, 0x000E),
                Manufacturer = item.GetString(0x0008, 0x0070)
            }).ToList();
        }

        /// <summary>
        /// The relative paths (DICOMDIR file ids) of one file per series: the first IMAGE record that
        /// follows each SERIES record.
        /// </summary>
        public IList<string> GetEvvovikRepresentativePaths()
        {
            var result = new List<string>();
            bool wantImage = false;
            foreach (var record in GetDirectoryRecords())
            {
                if (record.RecordType == "SERIES")
                    wantImage = true;
                else if (wantImage && record.RecordType == "IMAGE" && !string.IsNullOrEmpty(record.ReferencedFileId))
                {
                    result.Add(record.ReferencedFileId);
                    wantImage = false;
                }
            }
            return result;
        }

        /// <summary>The SeriesInstanceUIDs of the Referenced Series Sequence (0008,1115); empty if there is none.</summary>
        public IList<string> GetReferencedVolumeIDs()
        {
            var items = _dataset.Get(0x0008, 0x1115)?.Items;
            if (items == null)
                return new List<string>();
            return items.Select(item => item.GetString(0x0020, 0x000E)).Where(uid => !string.IsNullOrEmpty(uid)).ToList();
        }
    }
}
