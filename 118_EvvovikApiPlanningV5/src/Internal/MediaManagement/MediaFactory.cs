/*
 * Loads media from the media manager and wraps it in data objects for the planning API: volumes,
 * raster images, CAD/CAM meshes and extension models. For volumes and extension models, the code
 * first looks up query-service info and fetches the model, then tries to take exclusive locks on
 * the model and its descendants for the destination workspace, then loads the tree or payload. If
 * loading fails, the collected unlock actions run before the exception is rethrown. Otherwise the
 * same unlock delegate and the resulting lock level travel with the returned object. Raster images
 * and meshes are reported as read-locked, and this code acquires no locks for them.
 */
using VelnoLin.Services.ReadWriteLockService.Contracts;
using LockLevel = VelnoLin.Services.ReadWriteLockService.Contracts.LockLevel;
using ScanRegion = Evvovik.Api.Planning.V5.MediaModelTypes.ScanRegion;
using IMediaFactory = Evvovik.Api.Planning.V5.Runtime.Media.IMediaFactory;
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools;
using Evvovik.Api.Planning.V5.Internal.Other;
using Evvovik.Api.Planning.V5.MediaModelTypes;
using Evvovik.Api.Planning.V5.Runtime.Media;
using Evvovik.Api.Planning.V5.Runtime.QueryService;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;
using MeshAcquisitionInfo = Evvovik.Api.Planning.V5.MediaModelTypes.MeshAcquisitionInfo;
using MeshMediaInfo = Evvovik.Api.Planning.V5.MediaModelTypes.MeshMediaInfo;
using VelnoLin.Business.MediaManagement.Contracts;

namespace Evvovik.Api.Planning.V5.Internal.MediaManagement;

/// <summary>
///     Wrapper for the media manager.
/// </summary>
internal sealed class MediaFactory : IMediaFactory
{
    /// <summary>
    /// Read only in LoadVolume, keyed by the volume guid, after the media tree has been loaded.
    /// </summary>
    private readonly VolumeHeaderDataCache _volumeHeaderDataCache;

    /// <summary>
    /// The media manager.
    /// </summary>
    private readonly IMediaManager _mediaManager;

    private readonly IQueryService _queryService;
    private readonly IHideMediaWorkflow _hideMediaWorkflow;
    private readonly ILogger _logger;
    /// <summary>
    /// Used only by DeleteExtensionModel to take a delete lock; lock escalation for loading goes
    /// through _lockController instead.
    /// </summary>
    private readonly ILocker _locker;
    private readonly LockController _lockController;

    public MediaFactory(VolumeHeaderDataCache volumeHeaderDataCache, IMediaManager mediaManager, IQueryService queryService,
        IHideMediaWorkflow hideMediaWorkflow, ILoggerService loggerService, ILocker locker, LockController lockController)
    {
        _volumeHeaderDataCache = volumeHeaderDataCache;
        _mediaManager = mediaManager;
        _queryService = queryService;
        _hideMediaWorkflow = hideMediaWorkflow;
        // The logger is requested for the concrete runtime type, so log entries are attributed to
        // MediaFactory.
        _logger = loggerService.GetLogger(GetType());
        _locker = locker;
        _lockController = lockController;
    }

    /// <summary>
    /// The info lookup and model fetch run before any lock is taken, so a missing volume throws
    /// without leaving locks behind; only failures after escalation need the unlock delegate.
    /// </summary>
    public VolumeMediaData LoadVolume(Guid destinationWorkspace, Guid volumeGuid)
    {
        IVolumeModel volumeModel = null!;

        var volumeMediaInfo = GetVolumeMediaInfo(volumeGuid);
        volumeModel = GetModel<IVolumeModel>(volumeGuid);

        // First, escalate lock level to the target destination workspace (maybe from read to write lock)
        var escalatedLockLevel = TryEscalateLock(destinationWorkspace, volumeModel, out var unlockActions);
        // The lambda captures the dictionary returned by TryEscalateLock. In read-only mode that
        // dictionary is empty, so invoking the delegate does nothing; ExecuteActions also
        // tolerates a null collection.
        Action unlockAction = () => ExecuteActions(unlockActions?.Values);

        // The cast to IVolumeModel happens inside ExecuteLoadOfMediaTree's try block, so a wrong
        // model type also releases the locks before rethrowing.
        volumeModel = ExecuteLoadOfMediaTree<IVolumeModel>(volumeGuid, volumeModel, unlockAction);

        // Resolve volume header data for mapping purposes
        var volumeHeaderInfo = _volumeHeaderDataCache.Get(volumeGuid);

        // Build the volume data object for mapping
        return new VolumeMediaData(volumeModel, volumeMediaInfo, volumeHeaderInfo, escalatedLockLevel, unlockAction ,_logger);
    }

    /// <summary>
    /// No lock is requested here; the result reports ReadLock and receives no unlock action.
    /// </summary>
    public RasterImageMediaData LoadRasterImage(Guid destinationWorkspace, Guid rasterImageGuid)
    {
        var rasterImageModel = GetModel<IRasterImageModel>(rasterImageGuid);

        rasterImageModel.Load();

        // The mirrored and rotated image supplies both pixels and header. The Size is built from
        // the pixel dimensions, so a 640 by 480 image yields Size(640, 480), not a physical size.
        var rasterImage = rasterImageModel.MirrorAndRotate();

        return new RasterImageMediaData(rasterImage.PixelData, rasterImage.Header.PixelWidth, rasterImage.Header.PixelHeight, new System.Windows.Size(rasterImage.Header.PixelWidth, rasterImage.Header.PixelHeight),
            rasterImage.Header.Format, rasterImage.Header.Stride, rasterImage.Header.PhysicalPixelSizeX, rasterImage.Header.PhysicalPixelSizeY, rasterImageModel.AcquisitionInfo, LockLevel.ReadLock, rasterImageGuid, null, this._logger);
    }

    /// <summary>
    /// Walks every surface under the case and fully loads each mesh child. Each mesh gets its own
    /// info object, but the normals-flipped flag, transformation and scaling factor are copied from
    /// the case into every one of them.
    /// </summary>
    public IList<MeshMediaData> LoadMeshMediaDataListForCadCamCase(Guid destinationWorkspace, Guid cadCamCaseGuid)
    {
        IList<MeshMediaData> meshMediaDataList = new List<MeshMediaData>();

        var cadCamCaseModel = GetModel<ICadCamCaseModel>(cadCamCaseGuid);

        cadCamCaseModel.RefreshMetadata();

        foreach (var surface in cadCamCaseModel.GetAllChildrenModels().OfType<ISurfaceModel>())
        {
            // ToList takes a snapshot of the child nodes before any mesh is loaded, so the loop
            // iterates a fixed list.
            foreach (var mesh in surface.ChildNodes.OfType<MeshModel>().ToList())
            {
                mesh.Load();
                var meshAcquisition = new MeshAcquisitionInfo
                (
                    mesh.AcquisitionInfo.General.Hardware,
                    mesh.AcquisitionInfo.General.ImageProcessingSoftwareVersion,
                    mesh.AcquisitionInfo.General.AcquisitionDateTime,
                    mesh.AcquisitionInfo.General.AcquisitionDriver);
                var meshMediaInfo = new MeshMediaInfo
                (
                    mesh.Guid,
                    mesh.Name,
                    mesh.CreationTimeStamp,
                    mesh.MediaDescriptor.LogicalName,
                    null,
                    mesh.Patient?.Guid ?? Guid.Empty,
                    mesh.ParentNode.Guid,
                    ConvertToMeshRegion(mesh.MeshDescriptor),
                    cadCamCaseModel.MeshNormalsFlipped,
                    cadCamCaseModel.Transformation,
                    cadCamCaseModel.UniformMeshScalingFactor
                );
                // Only vertex positions are copied, one Vertex per mesh vertex, in the mesh's
                // order.
                var vertices = mesh.Vertices.Select(vertex => new Vertex(vertex.Position.X, vertex.Position.Y, vertex.Position.Z)).ToList();
                // Each triangle index entry's X, Y and Z are copied into a Point3D; this list
                // becomes the first constructor argument of MeshMediaData.
                var point3Ds = mesh.TriangleIndices.Select(point3D => new Point3D(point3D.X, point3D.Y, point3D.Z)).ToList();

                meshMediaDataList.Add(new MeshMediaData
                (
                    point3Ds,
                    vertices,
                    meshAcquisition,
                    meshMediaInfo,
                    mesh.Extent,
                    LockLevel.ReadLock, mesh.Guid, null, this._logger
                ));
            }
        }
        return meshMediaDataList;
    }

    /// <summary>
    /// Produces the same MeshMediaInfo as LoadMeshMediaDataListForCadCamCase, but calls
    /// RefreshMetadata instead of Load, so no vertex or triangle data is read.
    /// </summary>
    public IList<MeshMediaInfo> LoadMeshMediaInfoListForCadCamCase(Guid destinationWorkspace, Guid cadCamCaseGuid)
    {
        IList<MeshMediaInfo> meshMediaInfoList = new List<MeshMediaInfo>();

        var cadCamCaseModel = GetModel<ICadCamCaseModel>(cadCamCaseGuid);

        cadCamCaseModel.RefreshMetadata();

        foreach (var surface in cadCamCaseModel.GetAllChildrenModels().OfType<ISurfaceModel>())
        {
            foreach (var mesh in surface.ChildNodes.OfType<MeshModel>().ToList())
            {
                mesh.RefreshMetadata();
                meshMediaInfoList.Add(new MeshMediaInfo
                (
                    mesh.Guid,
                    mesh.Name,
                    mesh.CreationTimeStamp,
                    mesh.MediaDescriptor.LogicalName,
                    null,
                    mesh.Patient?.Guid ?? Guid.Empty,
                    mesh.ParentNode.Guid,
                    ConvertToMeshRegion(mesh.MeshDescriptor),
                    cadCamCaseModel.MeshNormalsFlipped,
                    cadCamCaseModel.Transformation,
                    cadCamCaseModel.UniformMeshScalingFactor
                ));
            }
        }
        return meshMediaInfoList;
    }

    /// <summary>
    /// Follows the same order as LoadVolume: info lookup and model fetch, then type check, lock
    /// escalation, payload load, and finally the bag. That bag carries the lock level, the unlock
    /// delegate and a delete callback.
    /// </summary>
    public ExtensionModelBag<TModel> LoadExtensionModel<TModel>(Guid destinationWorkspace, Guid extensionMediaGuid)
    {
        IMediaBaseModel wrappingModel = null!;

        var modelInfo = GetExtensionMediaInfo<TModel>(extensionMediaGuid);
        wrappingModel = GetModel<IExtensionMediaModel>(extensionMediaGuid);

        // The type check precedes escalation, so a non-wrapping model throws before any lock is
        // acquired.
        if (!(wrappingModel is WrappingMediaBaseModel))
            throw new Exception($"There is no extension model found with guid {extensionMediaGuid}.");

        var escalatedLockLevel = TryEscalateLock(destinationWorkspace, wrappingModel, out var unlockActions);
        Action unlockAction = () => ExecuteActions(unlockActions?.Values);

        // If loading fails or the payload is not a TModel, the unlock delegate runs inside the
        // helper before the exception propagates.
        wrappingModel = ExecuteLoadOfExtensionModelPayload<TModel>(extensionMediaGuid, (WrappingMediaBaseModel)wrappingModel, unlockAction);

        var payload = (TModel)((WrappingMediaBaseModel)wrappingModel).Payload;

        // The delete callback captures the wrapping model, so deletion later targets the same
        // medium that was loaded.
        return new ExtensionModelBag<TModel>(payload, modelInfo, escalatedLockLevel, unlockAction, () => DeleteExtensionModel(wrappingModel), _logger);
    }


    /// <summary>
    /// Runs every action even when earlier ones throw, skipping null entries, and throws one
    /// AggregateException at the end. Example: with three actions where the second throws, the
    /// first and third still run and the aggregate holds one exception.
    /// </summary>
    private static void ExecuteActions(IEnumerable<Action>? actions)
    {
        if (actions == null)
            return;

        var exceptions = new List<Exception>();

        foreach (var action in actions)
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception ex)
            {
                exceptions.Add(ex);
            }
        }

        if (exceptions.Any())
            throw new AggregateException(exceptions);
    }

    /// <summary>
    /// Converts to media domain CAD/CAM mesh.
    /// </summary>
    /// <param name="meshDescriptor">
    /// The mesh descriptor.
    /// </param>
    /// <returns>
    /// The mesh descriptor converted to MediaModelTypes.ScanRegion
    /// </returns>

    private static ScanRegion ConvertToMeshRegion(CadCamMeshDescriptor meshDescriptor)
    {
        // PreparationLarge has no counterpart in ScanRegion and maps to Unknown, as do Unknown and
        // any unlisted value.
        switch (meshDescriptor)
        {
            case CadCamMeshDescriptor.BuccalScan:
                return MediaModelTypes.ScanRegion.BuccalScan;
            case CadCamMeshDescriptor.LowerJaw:
                return MediaModelTypes.ScanRegion.LowerJaw;
            case CadCamMeshDescriptor.PreparationLarge:
                return MediaModelTypes.ScanRegion.Unknown;
            case CadCamMeshDescriptor.UpperJaw:
                return MediaModelTypes.ScanRegion.UpperJaw;
            case CadCamMeshDescriptor.Unknown:
            default:
                return MediaModelTypes.ScanRegion.Unknown;
        }
    }

    /// <summary>
    /// Any failure from the media manager becomes an ArgumentException carrying the type and guid.
    /// The original exception is logged but not attached as the inner exception.
    /// </summary>
    private T GetModel<T>(Guid guid)
        where T : class, IMediaBaseModel
    {
        try
        {
            return _mediaManager.GetMediaModel<T>(guid);
        }
        catch (Exception ex)
        {
            var message = $"There is no medium of type '{typeof(T).FullName}' present with Guid '{guid}'.";
            _logger.Error(message, ex);
            throw new ArgumentException(message);
        }
    }

    /// <summary>
    /// Starts from WriteLock and asks for exclusive locks: the model's own guid is the direct lock,
    /// while the model and all its descendants form the inherited set. Example: a model with two
    /// child media gives one direct guid and three inherited guids. Only ObjectLockedException
    /// downgrades the result to ReadLock; any other exception propagates to the caller.
    /// </summary>
    private LockLevel TryEscalateLock(Guid initiator, IMediaBaseModel mediaBaseModel, out IDictionary<Guid, Action>? unlockActions)
    {


        var lockLevel = LockLevel.WriteLock;

        try
        {
            var mediaBaseModelGuids = new List<Guid>()
                {mediaBaseModel.Guid};
            List<Guid> inheritedLockGuids;
            // Distinct keeps a medium reachable by more than one path from being requested twice.
            inheritedLockGuids = mediaBaseModel.MeAndDescendants().Select(medium => medium.Guid).Distinct().ToList();

            unlockActions = _lockController.AcquireLocks(initiator, mediaBaseModelGuids, inheritedLockGuids,
                LockType.Exclusive, mediaBaseModel.RootNode.Patient.Guid);


        }

        catch (ObjectLockedException)
        {

            // No write lock could be acquired.
            _logger.Info(string.Format("The object with Guid '{0}' cannot be write locked. Switching to read-only mode.",
                mediaBaseModel.Guid));
            lockLevel = LockLevel.ReadLock;
            unlockActions = new Dictionary<Guid, Action>(); // therefore the list with unlock actions is cleared in order to signal the legacy service that we don't own a write lock
        }

        return lockLevel;
    }
    

    /// <summary>
    /// A null result from the query service is logged and turned into a plain Exception naming the
    /// guid.
    /// </summary>
    private VolumeMediaInfo GetVolumeMediaInfo(Guid volumeGuid)
    {
        var volumeMediaInfo = _queryService.TryGetVolume(volumeGuid);

        if (volumeMediaInfo == null)
        {
            var message = $"There is no volume present with Guid '{volumeGuid}'.";
            _logger.Error(message);
            throw new Exception(message);
        }

        return volumeMediaInfo;
    }

    /// <summary>
    /// Same pattern as GetVolumeMediaInfo: a null lookup is logged and thrown as an Exception.
    /// </summary>
    private ExtensionMediaInfo GetExtensionMediaInfo<TModel>(Guid extensionMediaGuid)
    {
        var model = _queryService.GetExtensionMedia<TModel>(extensionMediaGuid);

        if (model == null)
        {
            var message = $"There is no extension media present with Guid '{extensionMediaGuid}'.";
            _logger.Error(message);
            throw new Exception(message);
        }

        return model;
    }

    /// <summary>
    /// Unlocks before logging, then uses a bare throw so the original exception and its stack trace
    /// reach the caller.
    /// </summary>
    private T ExecuteLoadOfMediaTree<T>(Guid mediaGuid, IMediaBaseModel mediaBaseModel, Action? unlockOnFail)
        where T : class, IMediaBaseModel
    {
        try
        {
            return (T)_mediaManager.LoadTree(mediaBaseModel);
        }
        catch (Exception ex)
        {
            unlockOnFail?.Invoke();
            _logger.Error(string.Format("Loading medium with Guid '{0}' failed.", mediaGuid), ex);
            throw;
        }
    }

    private WrappingMediaBaseModel ExecuteLoadOfExtensionModelPayload<TModel>(Guid wrappingGuid, WrappingMediaBaseModel wrappingModel, Action? unlockOnFail)
    {
        try
        {
            wrappingModel.Load();
            // The payload check sits inside the try block, so a wrong payload type goes through
            // the same unlock-and-log path as a load failure.
            if (wrappingModel.Payload is TModel)
                return wrappingModel;

            throw new Exception("The payload of the media base model is not of type " + typeof(TModel).FullName);
        }
        catch (Exception ex)
        {
            unlockOnFail?.Invoke();
            _logger.Error(string.Format("Loading media base model with Guid '{0}' failed.", wrappingGuid), ex);
            throw;
        }
    }

    /// <summary>
    /// Does nothing for a null model or an empty guid. Otherwise it hides the medium only if the
    /// hide workflow reports no objections. A LockException is rethrown as ObjectLockedException,
    /// while the InvalidOperationException listing the objections passes through unchanged.
    /// </summary>
    private void DeleteExtensionModel(IMediaBaseModel wrappingModel)
    {
        if ((wrappingModel != null) && (wrappingModel.Guid != Guid.Empty))
            try
            {
                // The using block releases the delete lock on every exit, including when the
                // objection exception is thrown.
                using (var lock_ = _locker.Acquire(new LockRequest(wrappingModel.Guid, LockLevel.DeleteLock, LockType.Exclusive,
                           wrappingModel.RootNode.Patient.Guid)))
                {
                    var errors = _hideMediaWorkflow.CanHideMedia(wrappingModel).ToList();
                    if (errors.Any())
                    {
                        var errorMessages = errors.Select(objection => objection.Description);
                        // Objection descriptions are joined with ", ", so two objections produce
                        // one message naming both.
                        throw new InvalidOperationException($"The media cannot be deleted. Reasons: {string.Join(", ", errorMessages)}.");
                    }

                    _hideMediaWorkflow.HideMedia(wrappingModel, true);
                }
            }
            catch (LockException)
            {
                throw new ObjectLockedException("An exclusive lock for the extension media model identified by the" +
                                                $" Guid '{wrappingModel.Guid}' could not be acquired. Hence, the delete operation has not been executed.");
            }
    }
}
