using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using Evvovik.MediaImExport.GenericImExport.Import;

namespace Evvovik.MediaImExport.GenericImExport
{
    /// <summary>
    /// Identifiers of the models found in one imported volume tree; any member stays null when that
    /// model is absent from the tree.
    /// </summary>
    public class VolumeTreeGuids
    {
        public Guid? RootScanGuid { get; set; }
        public Guid? VolumeScanGuid { get; set; }
        public Guid? VolumeGuid { get; set; }
        public Guid? FsScanGuid { get; set; }
        public Guid? SurfaceGuid { get; set; }
        public Guid? MeshGuid { get; set; }
        public Guid? TextureSequenceGuid { get; set; }
    }

    /// <summary>
    /// Helper class to create guids that are needed to fill Xray Volume tree
    /// </summary>
    public static class VolumeTreeGuidUtils
    {
        /// <summary>
        /// Depending on Volume model type (initial/reconstructed) try to find guids of other node children.
        /// </summary>
        public static VolumeTreeGuids TryGetVolumeTreeGuids(this ImportDataSource importDataSource, Guid volumeGuid,
            bool isInitalVolume = true)
        {
            var volumeImExport = importDataSource.TryGetMbmImExport(volumeGuid);
            if (volumeImExport == null)
                return null;

            // All models sharing the volume's Root form the tree that every lookup below searches.
            var treeModels = importDataSource.TryGetMbmByRoot(volumeImExport.Root).ToList();
            var parentGuid = TryGetVolumeGuid(treeModels, isInitalVolume);
            // Only a Guid.Empty result stops here. A null result means no single matching volume
            // was found, and the caller's volumeGuid is then used as VolumeGuid.
            if (parentGuid == Guid.Empty)
                return null;

            var rootScanGuid = new VolumeTreeGuids()
                               {
                                   RootScanGuid = TryGetGuid(treeModels, "Scan"),
                                   VolumeScanGuid = TryGetGuid(treeModels, "XRay3D.Scan"),
                                   VolumeGuid = parentGuid ?? volumeGuid,
                                   FsScanGuid = TryGetGuid(treeModels, "FS.Scan"),
                                   SurfaceGuid = TryGetGuid(treeModels, "FS.Surface"),
                                   MeshGuid = TryGetGuid(treeModels, "FS.Mesh"),
                                   TextureSequenceGuid = TryGetGuid(treeModels, "FS.TextureSequence")
                               };

            return rootScanGuid;
        }

        /// <summary>
        /// In FF.Scan guids structure all nested structures are joined by 2 properties Root and Parent.
        /// Root guid points to the node that is on the top of structure, others point to it's parent.
        /// This method creates tuple of FF.Scan guid and Root guid of structure that it's guid was passed as a param.
        /// </summary>
        internal static FfpTreeGuids TryGetFfpTreeGuids(this ImportDataSource importDataSource, IReadOnlyCollection<Guid> panGuids)
        {
            if (importDataSource == null)
                return null;

            // An empty panGuids makes First throw InvalidOperationException instead of returning
            // null.
            var initialModel = importDataSource.TryGetMbmImExport(panGuids.First());
            // A missing initial model or parent falls back to a lookup of Guid.Empty.
            var parentOfInitialModel = importDataSource.TryGetMbmImExport(initialModel?.Parent ?? Guid.Empty);
            if (parentOfInitialModel == null || parentOfInitialModel.DescriptorLogicalName != "FF.Scan")
                return null;
            
            var scans = importDataSource.TryGetMbmPyParent(parentOfInitialModel.Guid).ToList();
            var scanGuids = scans.Select(baseModelImExport => baseModelImExport.Guid).ToList<Guid>();
            // The children of the FF.Scan must be exactly the passed set, in any order.
            if (!AreEqual(panGuids, scanGuids))
                return null;
            
            // Throws if more than one child is marked initial. Returns null if none is.
            var rootScan = scans.SingleOrDefault(baseModelImExport => baseModelImExport.IsInitial);
            if (rootScan == null)
                return null;
            
            var isSubTree = panGuids.Contains(rootScan.Guid);
            if (!isSubTree)
                return null;

            return new FfpTreeGuids(parentOfInitialModel.Guid, rootScan.Guid);
        }

        /// <summary>
        /// Creates FF.Scan model using media factory, fills it with guids from FfpTreeGuids.
        /// It is necessary to fill HashFiles to guids to make it work with old import algo (old web importer).
        /// We are sending to the server HashFiles and IdFiles - server will later replace file guids with Ids.
        /// If we have already filled IdFiles (with ifps tree) Server... will parse them without changing ==> old creates won't throw exception.
        /// </summary>
        internal static MediaLoadResult CreateFfpScan(this ImportDataSource importDataSource, IMediaFactory mediaFactory, Guid guid)
        {
            var ffpScan = mediaFactory.CreateMediaModel<IScanModel>("FF.Scan");
            ((IMediaBaseModelInternal)ffpScan).Guid = guid;
            // Marks the scan as imported rather than created on this site.
            ((IMediaBaseModelInternal)ffpScan).WasCreatedOnSite = false;
            var model = new MediaLoadResult(ffpScan, null, null);
            // The scan is the only model in the list that receives the imported extra data.
            CommonImportExportTools.TryFillGenxData(importDataSource, model, ffpScan, new IMediaBaseModel[] {ffpScan});
            return model;
        }

        /// <summary>
        /// Same as CreateFfpScan, but the descriptor is chosen by the caller.
        /// </summary>
        internal static MediaLoadResult CreateFmxScan(this ImportDataSource importDataSource, IMediaFactory mediaFactory, Guid guid, string descriptorLogicalName)
        {
            var scan = mediaFactory.CreateMediaModel<IScanModel>(descriptorLogicalName);
            ((IMediaBaseModelInternal)scan).Guid = guid;
            ((IMediaBaseModelInternal)scan).WasCreatedOnSite = false;
            var model = new MediaLoadResult(scan, null, null);
            CommonImportExportTools.TryFillGenxData(importDataSource, model, scan, new IMediaBaseModel[] { scan });
            return model;
        }

        private static Guid? TryGetGuid(IEnumerable<MediaBaseModelImExport> treeModels, string descriptorName)
        {
            // Throws if the tree holds more than one model with this descriptor. Returns null if
            // it holds none.
            return treeModels.SingleOrDefault(baseModelImExport => baseModelImExport.DescriptorLogicalName == descriptorName)?.Guid;
        }

        /// <summary>
        /// Returns Guid of the single volume whose parent is the "XRay3D.Scan" model and whose initial flag matches,
        /// otherwise null.
        /// </summary>
        private static Guid? TryGetVolumeGuid(List<MediaBaseModelImExport> treeModels, bool isInitialVolume = true)
        {
            // Throws if the tree holds more than one XRay3D.Scan.
            var scan = treeModels.SingleOrDefault(model => model.DescriptorLogicalName == "XRay3D.Scan");
            if (scan == null)
                return null;

            // Models without a Parent are skipped. The "Volume" match is a case-sensitive
            // substring, so any descriptor containing it qualifies.
            var properVolume = treeModels.Where(model => (model.Parent != null && model.Parent.Value == scan.Guid) && model.DescriptorLogicalName.Contains("Volume") && model.IsInitial == isInitialVolume).ToArray();
            // Two or more matching volumes give null, just like none.
            return properVolume.Length == 1 ? properVolume.Single().Guid : (Guid?)null;
        }

        private static bool AreEqual(IReadOnlyCollection<Guid> left, IReadOnlyCollection<Guid> right)
        {
            if (left.Count != right.Count)
                return false;
            
            // With equal counts, every item of right must also be in left. Example: {a,b} against
            // {b,a} gives true, and {a,a} against {a,b} gives false because the intersection holds
            // only a.
            return left.Intersect(right).Count() == right.Count;
        }
    }
}
