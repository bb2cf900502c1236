/*
 * Pairs a list of MediaInfo results with a list of ExaminedStream entries, the two groups named
 * successful and unsuccessful, and exposes both as get-only properties.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;

namespace Evvovik.MediaImExport;

internal class TransformResult
{
    private readonly List<MediaInfo> _successful;
    private readonly List<ExaminedStream> _unsuccessful;

    /// <summary>
    /// Stores the given lists without copying, so later changes to them show through the
    /// properties; null arguments are kept as null.
    /// </summary>
    public TransformResult(List<MediaInfo> successful, List<ExaminedStream> unsuccessful)
    {
        _successful = successful;
        _unsuccessful = unsuccessful;
    }

    public List<MediaInfo> Successful
    {
        get
        {
            return _successful;
        }
    }

    public List<ExaminedStream> Unsuccessful
    {
        get
        {
            return _unsuccessful;
        }
    }
}
