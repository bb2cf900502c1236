using System.Collections.Generic;
using VelnoLin.Tools.MediaFileIO;

namespace Evvovik.MediaImExport.FileImport.Directory;

/// <summary>Reads the series of a DICOMDIR for the directory import.</summary>
public static class DicomDirReaderExtensions
{
    /// <summary>
    /// The files of the DICOMDIR by series: every IMAGE record's file id is added to the series of the
    /// SERIES record before it (paths relative to <paramref name="pathPrefix"/>, the DICOMDIR's folder).
    /// Records before the first SERIES record belong to no series and are left out.
    /// </summary>
    public static SeriesPathsHolder GetMediaDirectoryImport(this DicomReader dicomReader, string pathPrefix)
    {
        var holder = new SeriesPathsHolder(pathPrefix);
        var pathsBySeries = new Dictionary<string, List<string>>();
        var order = new List<string>();
        string currentSeries = null;
        foreach (var record in dicomReader.GetDirectoryRecords())
        {
            if (record.RecordType == "SERIES")
            {
                currentSeries = record.SeriesInstanceUid;
                if (currentSeries != null && !pathsBySeries.ContainsKey(currentSeries))
                {
                    pathsBySeries[currentSeries] = new List<string>();
                    order.Add(currentSeries);
                }
            }
            else if (record.RecordType == "IMAGE" && currentSeries != null && !string.IsNullOrEmpty(record.ReferencedFileId))
            {
                pathsBySeries[currentSeries].Add(record.ReferencedFileId);
            }
        }
        foreach (var series in order)
            holder.AddSeriesPaths(series, pathsBySeries[series]);
        return holder;
    }
}
