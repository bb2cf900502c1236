/*
 * Declares import steps that each take a dictionary of media base models keyed by an old Guid.
 * Each step uses that dictionary to attach its imported records to media. Chunk import takes the
 * named streams and the extension media together and comes in a synchronous and an async form.
 * Extended orders, plain orders, findings, viewsets, extension media and acquisition info patches
 * each have their own step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace Evvovik.Business.Import;

public interface ISafeModelImporters
{
    /// <summary>
    /// Async form of ImportChunksSafe with the same inputs. An omitted token is
    /// CancellationToken.None, so the call cannot be cancelled.
    /// </summary>
    Task ImportChunksSafeAsync(
        IDictionary<string, Stream> relevantChunks,
        IDictionary<Guid, IMediaBaseModel> mbmsByOldGuid,
        IReadOnlyCollection<ExtensionMediaImportInfo> extensionMedia,
        CancellationToken cancellationToken = default);
    void ImportChunksSafe(
        IDictionary<string, Stream> relevantChunks,
        IDictionary<Guid, IMediaBaseModel> mbmsByOldGuid,
        IReadOnlyCollection<ExtensionMediaImportInfo> extensionMedia);
    /// <summary>
    /// Extended orders arrive as a read-only collection, while plain orders, findings and viewsets
    /// accept any enumerable.
    /// </summary>
    void ImportExtendedOrdersSafe(
        IReadOnlyCollection<OrderImportInfoExtended> orderImportInfoExtendeds, 
        IReadOnlyDictionary<Guid, IMediaBaseModel>  mbmsByOldGuid);
    void ImportOrdersSafe(
        IEnumerable<OrderImportInfo> orderImportInfos,
        IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid);
    void ImportFindingsSafe(
        IEnumerable<FindingImportInfo> findingImportInfos,
        IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid);
    void ImportViewsetsSafe(
        IEnumerable<ViewsetImportInfo> viewsetImportInfos,
        IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid);
    void ImportExtensionMediaSafe(
        IReadOnlyCollection<ExtensionMediaImportInfo> extensionMedia,
        IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid);

    void ImportAcquisitionInfoPatchesSafe(
        IReadOnlyCollection<AcquisitionInfoPatchImportInfo> acquisitionInfoPatches, 
        IReadOnlyDictionary<Guid, IMediaBaseModel> mbmsByOldGuid);
}
