/*
 * Turns the found directory stream providers into one flat list of MediaInfo entries, grouping
 * related DICOM streams into composite scans. GetMediaInfos runs a fixed pipeline: missing files
 * become failure entries, then multiframe files are imported directly, and the single-frame
 * importer examines the rest. Streams are then grouped by viewset order into viewset scans, and
 * leftovers carrying an identifier are grouped under volume or Ff-Pan parents. Each stage hands on
 * only what it could not use, and the final list joins the leftovers, third-party items and every
 * built entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using Evvovik.MediaImExport.FileImport;
using Evvovik.MediaImExport.FileImport.DicomDir;
using Evvovik.MediaImExport.FileImport.Directory;
using Evvovik.MediaImExport.GenericImExport;
using Evvovik.MediaImExport.GenericImExport.Import;

namespace Evvovik.MediaImExport;

internal class MultiMediaInfoSource : IMediaInfoSource
{
    /// <summary>
    /// Raw providers as found; GetMediaInfos re-reads this list on each call.
    /// </summary>
    private readonly IList<IDirectoryStreamProvider> _foundStreams;
    private readonly IReadOnlyCollection<MediaInfo> _thirdPartyItems;
    private readonly IList<IMediaDirectoryFileImporter> _dicomDirCompatibleCodecs;

    /// <summary>
    /// Kept apart because GetBaseList runs it on every stream, while the other importers are only
    /// tried on group representatives.
    /// </summary>
    private readonly IMediaDirectoryFileImporter _dicomSingleFrameFileImporter;

    public MultiMediaInfoSource(
        IList<IDirectoryStreamProvider> foundStreams,
        IList<IMediaDirectoryFileImporter> dicomDirCompatibleCodecs,
        IReadOnlyCollection<MediaInfo> thirdPartyItems)
    {
        _foundStreams = foundStreams;
        // Single throws unless exactly one IDicomSingleFrameFileImporter is among the codecs.
        _dicomSingleFrameFileImporter = dicomDirCompatibleCodecs.OfType<IDicomSingleFrameFileImporter>().Cast<IMediaDirectoryFileImporter>().Single();
        // Removing it means TryGetMediaFromGroupUnit never offers a group to the single-frame
        // importer again.
        _dicomDirCompatibleCodecs = dicomDirCompatibleCodecs.Except(new[] { _dicomSingleFrameFileImporter }).ToArray();
        _thirdPartyItems = thirdPartyItems;
    }

    /// <inheritdoc />
    public List<MediaInfo> GetMediaInfos(CancellationToken token)
    {
        // Each stage consumes only what the previous one left over, so a stream ends up in at most
        // one built entry or leftover bucket.
        var (streams, invalids) = SortValidity(_foundStreams);
        var (multiframes, remainders) = GetMultiframes(streams);
        // Cancellation is only observed here, once per stream during single-frame import.
        var guidsAndRemainingItems = GetBaseList(remainders, token);
        var fmxResult = GetFmxGroups(guidsAndRemainingItems);
        var fmxItems = fmxResult.Successful;
        var volumesResult = GetVolumesAndFacescans(fmxResult.Unsuccessful);
        var volumesAndFacescans = volumesResult.Successful;
        // Streams that no stage grouped come first in the result; missing-file failures come last.
        return volumesResult.Unsuccessful.Select(x => x.MediaInfo)
                            .Concat(_thirdPartyItems)
                            .Concat(multiframes)
                            .Concat(fmxItems)
                            .Concat(volumesAndFacescans)
                            .Concat(invalids)
                            .ToList();
    }

    /// <summary>
    ///     Returns the longest string that exists as the beginning for the left and right ones.
    /// </summary>
    private static string CommonPrefix(object? left, object? right)
    {
        // The arguments arrive as file path strings from the Aggregate in BuildFmxScan; both are
        // lowercased, so the returned prefix is lowercase too.
        var leftStr = ((string)left).ToLowerInvariant();
        var rightStr = ((string)right).ToLowerInvariant();
        var maxLength = Math.Min(leftStr.Length, rightStr.Length);
        var prefixLength = 0;
        for (; prefixLength < maxLength; prefixLength++)
        {
            if (leftStr[prefixLength] == rightStr[prefixLength])
                continue;

            // Stops at the first mismatch, e.g. "D:\Scan\a1.dcm" and "d:\scan\a2.dcm" yield
            // "d:\scan\a".
            return leftStr.Substring(0, prefixLength);
        }

        // Reached when the shorter string is fully matched, so the whole shorter string is
        // returned.
        return leftStr.Substring(0, prefixLength);
    }


    /// <summary>
    ///     Tries to retrieve a viewset-scangroup guid.
    /// </summary>
    private static Guid? TryGetMediaByViewsetScanGuid(ExaminedStream examinedStream)
    {
        // Without a top-level guid there is no grouping key; the stream lands in the null group of
        // GetFmxGroups.
        if (examinedStream.MediaInfo.TopLevelGuid is not { } topLevelGuid)
            return null;

        var materialAndPart = examinedStream.ImportDataSource.TryGetOrderImportInfoByMedia(topLevelGuid);
        // If the media itself has no order info, the lookup is retried with the parent recorded
        // for it in the import data.
        if (materialAndPart is null && examinedStream.ImportDataSource.TryGetMbmImExport(topLevelGuid).Parent is { } parent)
            materialAndPart = examinedStream.ImportDataSource.TryGetOrderImportInfoByMedia(parent);

        // The parent of the material/part entry is the order the viewset check is made on.
        if (materialAndPart?.ParentGuid is not { } orderGuid)
            return null;

        // Only orders whose descriptor logical name is a viewset name produce a key; every stream
        // of that order gets the same AssociatedMedia guid and so falls into one group.
        if (examinedStream.ImportDataSource.TryGetOrderImportInfoByOrder(orderGuid) is not
                { } order || !ViewsetHandlingSupporter.IsViewsetLogicalName(order.MediaBaseDescriptorLogicalName))
            return default;

        return order.AssociatedMedia;
    }

    /// <summary>
    ///     Tries to determine whether the given media is validly the volume representative of the found group.
    /// </summary>
    private static bool IsNotVolumeRepresentative(MediaInfo mediaInfo, MediaInfo foundParent)
    {
        // A media without a guid cannot be among the parent's contained guids, so it is treated as
        // outstanding and attached as a child.
        if (mediaInfo.TopLevelGuid is not { } topLevelGuid)
            return true;

        // Streams whose guid the parent already contains are skipped so they are not added twice.
        return !foundParent.ContainedGuids.Contains(topLevelGuid);
    }

    /// <summary>
    ///     Tries to create a new <see cref="MediaInfo" /> instance to represent an Ff-Pan pair.
    /// </summary>
    private static MediaInfo? TryGenerateFfp(ImportDataSource importDataSource, IEnumerable<ExaminedStream> examinedStreams)
    {
        var mediaInfos = examinedStreams.Select(x => x.MediaInfo).ToList();
        // Only streams with a guid take part in deciding whether the group forms an Ff-Pan pair.
        var ids = mediaInfos.Where(x => x.TopLevelGuid.HasValue).Select(x => x.TopLevelGuid!.Value).ToList();
        if (VolumeTreeGuidUtils.TryGetFfpTreeGuids(importDataSource, ids) is
            {} ffpTreeGuids)
            return TryGenerateFfpScan(importDataSource, mediaInfos!, ffpTreeGuids);
        return default;
    }

    /// <summary>
    ///     Tries to create a new <see cref="MediaInfo" /> instance to represent an Ff-Pan pair with known ffp-tree-guids.
    /// </summary>
    private static MediaInfo? TryGenerateFfpScan(ImportDataSource importDataSource, IReadOnlyCollection<MediaInfo> panInfos, FfpTreeGuids ffpTreeGuids)
    {
        // Single throws if no media, or more than one, has the Initial guid of the tree.
        var ffp = panInfos.Single(mediaInfo => mediaInfo.TopLevelGuid.HasValue && ffpTreeGuids.Initial == mediaInfo.TopLevelGuid);
        // The scan entry itself is only created later, via the factory lambda; file path, date,
        // preview and patient come from the initial media, while memory size sums all media.
        var fp = new MediaInfo(
            (mediaFactory, _, _) => VolumeTreeGuidUtils.CreateFfpScan(
                                   importDataSource, mediaFactory, ffpTreeGuids.Parent), ffp.Filepath,
            "FF.Scan", ffp.CreationDate, panInfos.Aggregate(0L, (l, r) => l + r.CalculatedMemorySize), default,
            ffp.MediaPreviewImage, ffp.PatientInfo, false)
        {
            TopLevelGuid = ffpTreeGuids.Parent,
            Identifier = $"{ffpTreeGuids.Parent}",
            ContainedGuids = panInfos.Select(x => x.TopLevelGuid).BoilDownToExistingValues().ToList(),
        };
        fp.Children.AddRange(panInfos);
        return fp;
    }

    private (IReadOnlyCollection<MediaInfo> With3D, IReadOnlyCollection<IDirectoryStreamProvider> SansVolumes) GetMultiframes(
        IReadOnlyCollection<IDirectoryStreamProvider> streamProviders)
    {
        var mediaInfos = new List<MediaInfo>();
        var streams = new List<IDirectoryStreamProvider>();
        // Multiframe import is tried first; only streams it rejects go on to single-frame import.
        foreach (var streamProvider in streamProviders)
        {
            if (DicomSidexis4MultiFrameFileImporter.TryGetMediaInfo(streamProvider) is { } mediaInfo)
                mediaInfos.Add(mediaInfo);
            else
                streams.Add(streamProvider);
        }

        return (mediaInfos, streams);
    }

    private List<ExaminedStream> GetBaseList(IReadOnlyCollection<IDirectoryStreamProvider> streams, CancellationToken token)
    {
        // Captured by the lambda and updated after each successful import, so every call receives
        // the data source returned by the previous one; ToList forces this to run in stream order.
        ImportDataSource? importDataSource = null;
        var imported =
            streams.Select(provider =>
                           {
                               token.ThrowIfCancellationRequested();
                               var result = _dicomSingleFrameFileImporter.TryGetMediaInfo(
                                   provider, provider.SeriesPathsHolder, importDataSource);
                               if (result is null)
                                   return null!;

                               importDataSource = result.Item2;
                               return new ExaminedStream(result.Item1, provider, result.Item2);
                           }).Where(it => it is not null)
                   .ToList();
        // Splits streams by whether the import found a top-level guid.
        var imageInfosWithKnownGuids = imported.ToLookup(examinedStream => examinedStream.MediaInfo.TopLevelGuid.HasValue);
        // Duplicates of one guid collapse to the first stream; streams without a guid are all kept
        // and placed before the deduplicated ones.
        var resolvedStreams = imageInfosWithKnownGuids[true]
                             .GroupBy(examinedStream => examinedStream.MediaInfo.TopLevelGuid, (key, group) => group.First());
        return imageInfosWithKnownGuids[false].Concat(resolvedStreams).ToList();
    }

    private (IReadOnlyCollection<IDirectoryStreamProvider> Valid, IReadOnlyCollection<MediaInfo> Invalid) SortValidity(
        IList<IDirectoryStreamProvider> streamProviders)
    {
        var valid = new List<IDirectoryStreamProvider>();
        var invalid = new List<MediaInfo>();
        foreach (var provider in streamProviders)
        {
            // Providers whose file is missing become failure entries instead of being imported.
            if (File.Exists(provider.Filepath))
                valid.Add(provider);
            else
                invalid.Add(MediaInfo.Fail("File not found", provider.Filepath));
        }

        return (valid, invalid);
    }

    private TransformResult GetVolumesAndFacescans(IReadOnlyCollection<ExaminedStream> filteredMedia)
    {
        // Streams without an identifier cannot form a volume group and pass straight to the
        // leftover side.
        var validStreams = filteredMedia.Where(x => string.IsNullOrEmpty(x.MediaInfo.Identifier));
        var volumeCandidates = filteredMedia.Where(x => !string.IsNullOrEmpty(x.MediaInfo.Identifier)).GroupBy(x => x.MediaInfo.Identifier!).ToList();
        var parents = BuildParents(volumeCandidates);
        // ToDictionary throws if two built parents share an identifier.
        var foundParents = parents.Where(it => it.Identifier is not null).ToDictionary(key => key.Identifier!, value => value);
        var invalidStreams = new List<ExaminedStream>();
        foreach (var group in volumeCandidates)
        {
            // A group whose identifier matches no built parent is returned whole as leftovers.
            if (foundParents.ContainsKey(group.Key))
            {
                var foundParent = foundParents[group.Key];
                var outstandingVolumes = group.Where(it => IsNotVolumeRepresentative(it.MediaInfo, foundParent));
                // Parents are returned whether valid or not; only for valid parents are the
                // outstanding streams attached as children, otherwise they are returned as
                // leftovers.
                if (foundParent.IsValidMedia)
                    foundParent.Children.AddRange(outstandingVolumes.Select(it => it.MediaInfo));
                else
                    invalidStreams.AddRange(outstandingVolumes);
            }
            else
                invalidStreams.AddRange(group);
        }

        // Built parents go first and unused streams second, with identifier-less streams ahead of
        // the rejected groups.
        return new(parents, validStreams.Concat(invalidStreams).ToList());
    }

    private List<MediaInfo> BuildParents(List<IGrouping<string, ExaminedStream>> representativeGroups)
    {
        // Groups for which no importer and no Ff-Pan pairing produced a parent are dropped here;
        // their streams are still handled by GetVolumesAndFacescans.
        return representativeGroups
              .Select(TryGetMediaFromGroupUnit)
              .Where(it => it is not null).ToList()!;
    }

    private TransformResult GetFmxGroups(IReadOnlyCollection<ExaminedStream> potentialFmxStreams)
    {
        // All streams without a viewset guid share the null key and form one group.
        var groups = potentialFmxStreams.GroupBy(TryGetMediaByViewsetScanGuid).ToArray();
        // Groups with a guid become viewset scans; the null group is flattened back into single
        // streams.
        var groupedStreams = groups.ToLookup(examinedStreams => examinedStreams.Key.HasValue);
        return new TransformResult(
            groupedStreams[true].Select(BuildFmxScan).ToList(),
            groupedStreams[false].SelectMany(it => it).ToList());
    }

    private MediaInfo BuildFmxScan(IGrouping<Guid?, ExaminedStream> group)
    {
        // Safe to unwrap because only groups with a key reach this method.
        var guid = group.Key!.Value;
        var mediaInfos = group.Select(it => it.MediaInfo).ToArray();
        var importDataSource = group.First().ImportDataSource;
        // Takes the first preview that is a PreviewImageImportInfo, or null if there is none.
        var previewImage = mediaInfos.Select(it => it.MediaPreviewImage as PreviewImageImportInfo).Where(it => it is not null).FirstOrDefault();
        // The group's file path becomes the shared lowercase prefix of all member paths; Aggregate
        // would throw on an empty group, but grouping never yields one.
        var isFullyImported = mediaInfos.Select(mediaInfo => mediaInfo.Filepath).Aggregate(CommonPrefix);
        var fmx = new MediaInfo(
            (factory, _, _) =>
                VolumeTreeGuidUtils.CreateFmxScan(importDataSource, factory, guid, "Viewset"), isFullyImported, "Viewset",
            mediaInfos.Min(x => x.CreationDate),
            mediaInfos.Aggregate(0L, (l, r) => l + r.CalculatedMemorySize), default, previewImage, mediaInfos.First().PatientInfo, false)
        {
            TopLevelGuid = guid,
            Identifier = $"{guid}",
            ContainedGuids = mediaInfos.Select(x => x.TopLevelGuid).BoilDownToExistingValues().ToList(),
        };
        fmx.Children.AddRange(mediaInfos);
        return fmx;
    }

    /// <summary>
    /// Tries to retrieve the media info representing a group of imported streams sharing one identifier.
    /// </summary>
    private MediaInfo? TryGetMediaFromGroupUnit(IGrouping<string, ExaminedStream> examinedStreams)
    {
        // Prefers a member whose DescriptorLogicalName contains "Volume" (a case-sensitive match),
        // otherwise the first member.
        var firstStream = examinedStreams.FirstOrDefault(x => x.MediaInfo.DescriptorLogicalName.Contains("Volume")) ?? examinedStreams.First();
        // Importers are tried in list order and the first non-null result wins.
        foreach (var importer in _dicomDirCompatibleCodecs)
        {
            var result = importer.TryGetMediaInfo(firstStream.Stream, firstStream.Stream.SeriesPathsHolder, firstStream.ImportDataSource);
            if (result is not null)
                return result.Item1;
        }

        // Falls back to building an Ff-Pan pair when no importer accepts the representative.
        return TryGenerateFfp(firstStream.ImportDataSource, examinedStreams);
    }
}
