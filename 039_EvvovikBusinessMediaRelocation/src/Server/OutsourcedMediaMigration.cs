/*
 * Repairs the media tree of one scan so database records match the folders and XML files below a
 * data root, then clears the outsourcing fields of records under that root. Migrate works in one
 * repository transaction: it may reclassify an Image2D root from the macro block in its TIFF, and
 * for folder roots MigrateScan adopts GUIDs from desc.xml, re-links volumes and projections,
 * inserts media found only on disk and drops empty XRay3D.Scan nodes. These steps share the
 * repository, a descriptor list cached at construction and InMigrationMode, which silences most
 * logging while messages still collect in Response objects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.File;
using VelnoLin.Data.Management.NHibernate;
using VelnoLin.Data.Management.NHibernate.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.Core;
using VelnoLin.Tools;
using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;


namespace Evvovik.Business.MediaRelocation.Server
{
    /// <summary>
    /// One instance holds one repository, one logger and one descriptor snapshot. Descriptors added
    /// to the database after construction are not seen by the cached lookups.
    /// </summary>
    public class OutsourcedMediaMigration : IOutsourcedMediaMigration
    {
        /// <summary>
        /// Name of the per-folder descriptor file whose root element FOLDERDESC carries PMName and
        /// id attributes. SetXgMediaGuidFromXml and FindSeriesIdByPmName read GUIDs and volume
        /// numbers from it, and LocateFaceScanBlobs reads its COMPONENT and BLOB entries.
        /// </summary>
        private const string DESCRIPTION_XML_FILENAME = "desc.xml";
        /// <summary>
        /// Name of the per-folder property list of PROPERTY elements with name and value
        /// attributes, for example NGTypeID, NGSeriesID or DescriptorLogicalName. Hidden-media
        /// detection, the series-id lookup and the raw composite check search for it.
        /// </summary>
        private const string PROPERTIES_XML_FILENAME = "Properties.xml";
        /// <summary>
        /// Data root on disk. Stored file paths are relative to it: GetAbsoluteMediaFolderPath puts
        /// it in front of them, and LocateFaceScanBlobs cuts its length off the front, so blob
        /// folders must lie beneath it.
        /// </summary>
        private readonly string _pdataPath;

        /// <summary>
        /// Snapshot of all media descriptors. Every descriptor lookup in this class except the Scan
        /// search in Migrate reads this list, mostly with FirstOrDefault, so a missing descriptor
        /// leaves Descriptor null on the affected record instead of failing at the lookup.
        /// </summary>
        private readonly IList<MediaBaseDescriptorDto> _mediaBaseDescriptorDtos;
        private readonly ILogger _logger;
        /// <summary>
        /// Repository used for every query, update, insert and delete. Migrate runs its whole
        /// sequence inside this repository's transaction context.
        /// </summary>
        private readonly NHibernateDataRepository _sidexisRepository;


        /// <summary>
        /// Takes both the repository and the logger from a DataMigrationStrategy built from the
        /// session factory.
        /// </summary>
        public OutsourcedMediaMigration(IOwsSessionFactory owsSessionFactory, string pdataPath, ILoggerService loggerService)
        {
            var dataMigrationStrategy = new DataMigrationStrategy(owsSessionFactory, loggerService);
            _sidexisRepository = dataMigrationStrategy.SidexisRepository;
            // The assertion stops construction when no repository is available, before the
            // descriptor query below would dereference it.
            Assertion.NotNull(_sidexisRepository, () => _sidexisRepository);
            _logger = dataMigrationStrategy.Logger;
            _pdataPath = pdataPath;
            // The descriptors are read once here and copied into a list.
            _mediaBaseDescriptorDtos = new List<MediaBaseDescriptorDto>(_sidexisRepository.GetAll<MediaBaseDescriptorDto>());


            // Logging starts enabled. Callers set InMigrationMode to true to suppress most info
            // and warning log calls, while the same messages are still appended to the returned
            // Response objects.
            InMigrationMode = false;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [in migration mode].
        /// </summary>
        /// <value><c>true</c> if [in migration mode]; otherwise, <c>false</c>.</value>
        public bool InMigrationMode { get; set; }

        /// <summary>
        /// Migrates the specified media root GUID.
        /// </summary>
        /// <param name="mediaRootGuid">The media root GUID.</param>
        /// <exception cref="OwsInvalidDataException"></exception>
        /// <exception cref="OwsReadException"></exception>
        public void Migrate(Guid mediaRootGuid)
        {
            // Guid.Empty is rejected before any database work. The guid is used both to find the
            // root record and later as the RootNode value that selects the records to reset.
            ArgumentAssert.NotEmptyGuid(mediaRootGuid, nameof(mediaRootGuid));

            // The lookups, descriptor change, tree repair and outsourcing reset below run in one
            // transaction context. The exceptions thrown inside leave the lambda before the reset
            // loop is reached.
            _sidexisRepository.InvokeInTransactionContext(() =>
            {
                var queryDto = new AndQueryList().AddQueryEntry("Guid", mediaRootGuid);

                // Only the first match is used. An empty result leads to the OwsReadException in
                // the else branch.
                var mediaRoots = _sidexisRepository.Search<MediaBaseDto>(queryDto);
                var mediaRoot = mediaRoots.FirstOrDefault();
                if (mediaRoot != null)
                {
                    // Polyclinic 2.0.2 seems to write FS.Scan without or with wrong Descriptorname into MediaBase
                    // Set Descriptor to FS.Scan
                    var descriptorDto = mediaRoot.Descriptor;
                    // A root without a descriptor cannot be classified, so processing stops with
                    // OwsInvalidDataException instead of guessing its category.
                    if (descriptorDto == null)
                    {
                        var message = $"No descriptor for media with GUID {mediaRootGuid} found.";
                        _logger.Error(message);
                        throw new OwsInvalidDataException(message);
                    }

                    // DetectXvSpecialType reads the macro block of the record's TIFF. A result of
                    // 2 means the block has no component id and its properties name FS.Projection;
                    // only then is the Image2D record reclassified.
                    if (descriptorDto.LogicalName == "Image2D" && DetectXvSpecialType(mediaRoot, 0) == 2) // 2 => Facescan
                    {
                        // Unlike the cached list, the Scan descriptor is fetched from the
                        // repository. If it is missing, the record stays unchanged and
                        // OwsReadException aborts the migration.
                        var queryDescriptor = new AndQueryList().AddQueryEntry("LogicalName", "Scan");

                        var descriptor = _sidexisRepository.Search<MediaBaseDescriptorDto>(queryDescriptor).FirstOrDefault();
                        if (descriptor == null)
                        {
                            var message = $"Migrate: No media descriptor with Logicalname {"Scan"} found.";
                            _logger.Error(message);
                            throw new OwsReadException(message);
                        }

                        mediaRoot.Descriptor = descriptor;
                        _sidexisRepository.Update(mediaRoot);
                        // descriptorDto is refreshed so the folder check below sees the new Scan
                        // descriptor. Without this, the reclassified record would skip
                        // MigrateScan.
                        descriptorDto = mediaRoot.Descriptor;
                    }

                    // Only folder-category roots get the scan repair. Any other root only has its
                    // records reset below.
                    if (descriptorDto.Category == MediaCategory.Folder) // scan
                    {
                        MigrateScan(mediaRoot);
                    }

                    // The reset runs after the repair and selects records by RootNode equal to the
                    // root guid. It therefore depends on RootNode values, not on the Parent links
                    // changed above.
                    var queryDataset = new AndQueryList().AddQueryEntry("RootNode", mediaRootGuid);

                    var allMedias = _sidexisRepository.Search<MediaBaseDto>(queryDataset);
                    foreach (var medium in allMedias)
                    {
                        // The dash marks an outsourcing field as cleared, while the date is nulled
                        // instead of given a placeholder. Each record is written with its own
                        // Update call.
                        medium.OutsourcedLocation = "-";
                        medium.OutsourcingType = "-";
                        medium.OutsourcingVolume = "-";
                        medium.OutsourcedFile = "-";
                        medium.OutsourcedDate = null;
                        _sidexisRepository.Update(medium);
                    }
                }
                else
                {
                    var message = $"No media with GUID {mediaRootGuid} found.";
                    _logger.Error(message);
                    throw new OwsReadException(message);
                }
            });
        }

        #region private methods

        /// <summary>
        /// Migrates the scan.
        /// </summary>
        /// <param name="rootScanDto">The root scan dto.</param>
        private void MigrateScan(MediaBaseDto rootScanDto)
        {
            // Without a patient key the patient's media cannot be loaded, so the scan is left
            // untouched and only a warning is logged.
            if (!rootScanDto.PatientKey.HasValue)
            {
                _logger.Warn($"Media: {rootScanDto.Key} - has no patient key.");
                return;
            }

            // The patient's whole media list is the pool from which GetMediaTree picks children by
            // Parent guid. It is loaded once, and the same objects are then modified and passed to
            // the repository, so the steps below share one in-memory picture.
            var patientMediaDtos = GetAllMediaForPatient(rootScanDto.PatientKey.Value);
            // An empty pool means no tree can be built, so the method returns before any repair or
            // cleanup.
            if (patientMediaDtos.Count == 0)
            {
                _logger.Warn($"Patient: {rootScanDto.PatientKey} - No media found.");
                return;
            }

            // Consistency
            if (rootScanDto.Descriptor.Category.Equals(MediaCategory.Folder)) // scan
            {
                // GetMediaTree collects up to three levels below or including the root (see
                // there). This in-memory list is what EmendVolumeScanTreeGuids works on.
                var scanTree = GetMediaTree(rootScanDto, patientMediaDtos);
                foreach (var scanNode in scanTree)
                {
                    // DetectXvSpecialType returns 0 in three cases: the record's FilePath is
                    // empty, its macro block has a component id, or its properties name no
                    // descriptor. Volume nodes with that result get the projection descriptor of
                    // classic take type XV and the raster image file type.
                    if (scanNode.Descriptor?.Category == MediaCategory.Volume)
                    {
                        var checkRes = DetectXvSpecialType(scanNode, 0);
                        if (checkRes == 0)
                        {
                            scanNode.Descriptor = _mediaBaseDescriptorDtos.FirstOrDefault(x => x.ClassicTakeType == "XV" && x.LogicalName.Equals("XRay3D.Projection"));
                            scanNode.FileType = "XG.RasterImage";
                            _sidexisRepository.Update(scanNode);
                        }
                    }
                }

                // GUIDs are adopted from desc.xml and volumes and projections re-linked before the
                // hidden-data search. FindHiddenData's known-media and GUID-in-use checks then
                // compare against the corrected records.
                EmendVolumeScanTreeGuids(scanTree);

                // The first XRay3D.Scan node in the tree decides which folder is searched for
                // hidden media. When there is none, the root record's own path is used.
                var volume = scanTree.Where(mediaBaseDto => mediaBaseDto.Descriptor.LogicalName.Equals("XRay3D.Scan")).FirstOrDefault();
                if (volume == null)
                {
                    volume = rootScanDto;
                }
                // Inserts records for media found on disk but not in the database. Hidden volumes
                // get the guid of the node chosen above as their Parent.
                FindHiddenData(rootScanDto, volume);

                // Runs last because it deletes XRay3D.Scan nodes left without children. It may
                // also delete the root itself when no first-level children remain.
                CleanupScanNodes(rootScanDto);
            }
        }

        /// <summary>
        /// Detects the types of the process.
        /// </summary>
        /// <param name="mediaBaseDto">The media base dto.</param>
        /// <param name="parentKey">The parent key.</param>
        /// <returns>System.Int32 - represents the following state: -> 0 = old dataset; 1 = xg facescan; 2 = xfacescan;</returns>
        public int DetectXvSpecialType(MediaBaseDto mediaBaseDto, int parentKey)
        {
            // The path is compared with string.Empty only. A record with an empty path yields 0
            // without touching the disk.
            if (mediaBaseDto.FilePath != string.Empty)
            {
                // Resolves the TIFF under the data root. GetMacroBlock returns an empty string for
                // a missing file, and also for a file whose byte order or block version does not
                // match.
                var filePath = GetAbsoluteMediaFolderPath(mediaBaseDto);

                var macroBlock = GetMacroBlock(filePath);
                // An unreadable block gives 1. That is the same value as a block without component
                // id whose properties are missing or name some other descriptor.
                if (macroBlock.IsNullOrEmpty()) return 1; //should not happen

                // When a component id is present, the result is 0 whatever the properties say.
                if (GetNgComponentId(macroBlock).IsNullOrEmpty())
                {
                    // no volume detected (no component-id)
                    if (MacroBlockContainsProperties(macroBlock))
                    {
                        // Example: a block whose PROPERTIES name DescriptorLogicalName
                        // FS.Projection returns 2. A block without that property, or one that
                        // fails to parse, gives an empty name and returns 0. Any other name falls
                        // through to 1.
                        var descriptorAmPropertiesFromMacroBlock = GetDescriptorPropertyFromMacroBlock(macroBlock);
                        if (descriptorAmPropertiesFromMacroBlock == "FS.Projection")
                        {
                            // Facescan specialtype
                            return 2;
                        }

                        if (descriptorAmPropertiesFromMacroBlock.IsNullOrEmpty())
                        {
                            // old dataset
                            return 0;
                        }
                    }

                    return 1;
                }

                return 0;
            }

            return 0;
        }

        /// <summary>
        /// Emends the tree GUIDs.
        /// </summary>
        /// <param name="volumeScanTree">The volume scan tree.</param>
        public Response<EmendResponseData> EmendVolumeScanTreeGuids(IList<MediaBaseDto> volumeScanTree)
        {
            // Scratch response passed into every SetXgMediaGuidFromXml call, which appends to it.
            // After each call, CopyFrom transfers its state into emendResult and BoolResult
            // mirrors its Result.
            var result = new Response<bool>{Succeeded = true, Result = true};

            var emendResult = new Response<EmendResponseData>{Succeeded = true, Result = new EmendResponseData()};
            // A null or empty tree is not an error: the method reports success with an empty
            // EmendResponseData.
            if (volumeScanTree == null || volumeScanTree.Count == 0)
            {
                return emendResult;
            }

            // The first folder-category node is taken as the scan, and everything below is
            // interpreted relative to it.
            var rootScanDto = volumeScanTree.Where(mediaBaseDto => mediaBaseDto.Descriptor.Category.Equals(MediaCategory.Folder)).FirstOrDefault();
            if (rootScanDto == null)
            {
                if (!InMigrationMode)
                {
                    _logger.Warn("EmendVolumeScanTreeGuids - No scan in this media tree.");
                }

                emendResult.AppendWarning("EmendVolumeScanTreeGuids - No scan in this media tree.");
                return emendResult;
            }

            // The scan's folder on disk is its absolute file path without extension, e.g.
            // root\A\B.TIF becomes root\A\B. A path that cannot be resolved ends processing with a
            // warning and no changes.
            var pathOfXgScanNode = GetDirectoryWithoutExtension(GetAbsoluteMediaFolderPath(rootScanDto));
            if (pathOfXgScanNode.IsNullOrEmpty())
            {
                emendResult.AppendWarning("EmendVolumeScanTreeGuids - Patient: {0} - Scan: id {1} filepath not found", rootScanDto.PatientKey, rootScanDto.Key);
                return emendResult;
            }

            var pathDir = new DirectoryInfo(pathOfXgScanNode);
            // The old guid must be kept: SetXgMediaGuidFromXml overwrites rootScanDto.Guid in
            // memory, while the children still point to the old value until they are re-parented.
            var tempScanGuid = rootScanDto.Guid;

            // SIDEXIS 4: No XG1 Media but Facescan and 3D-XRay.
            var scanGuid = SetXgMediaGuidFromXml(pathDir, rootScanDto, keepXgGuid: false, result: result);
            emendResult.CopyFrom(result);
            emendResult.Result.BoolResult = result.Result;

            if (scanGuid.Equals(Guid.Empty))
            {
                // Facescan and 3D-XRay no longer use xg1 - so this can be a valid case
                rootScanDto.Guid = Guid.NewGuid();
                _sidexisRepository.Update(rootScanDto);
                foreach (var child in volumeScanTree.Where(node => node.Parent.Equals(tempScanGuid)).ToList())
                {
                    child.Parent = rootScanDto.Guid;
                    _sidexisRepository.Update(child);
                }

                var message = $"Patient: {rootScanDto.PatientKey} - Media: {rootScanDto.Key} - New GUID for xg scan created: {rootScanDto.Guid}";
                emendResult.AppendInfo(message);
                if (!InMigrationMode)
                {
                    _logger.Info(message);
                }

                return emendResult;
            }

            // Persists the guid adopted from desc.xml, or the unchanged one if the found id was
            // already in use.
            _sidexisRepository.Update(rootScanDto);

            // Volumes are processed in ascending Key order. The record with the lowest key is
            // therefore paired with the lowest series id and becomes the initial volume.
            var volumes =
                volumeScanTree.Where(mediaBaseDto => mediaBaseDto.Descriptor.Category.Equals(MediaCategory.Volume))
                    .OrderBy(i => i.Key)
                    .ToList();
            if (!volumes.Any())
            {
                if (!InMigrationMode)
                {
                    _logger.Warn("EmendVolumeScanTreeGuids - No volumes in this media tree.");
                }

                emendResult.AppendInfo("EmendVolumeScanTreeGuids - No volumes in this media tree.");

                // volumes deleted -> adapt parent of all media (often only facescannode) to scan
                emendResult.Result.ScanWithoutVolume = rootScanDto.Guid;
                // Every node that pointed to the old scan guid is moved to the new one, so no
                // child keeps a parent guid that no record carries any more.
                var mediasAttachedToTempScanGuid = volumeScanTree.Where(mediaBaseDto => mediaBaseDto.Parent.Equals(tempScanGuid)).ToList();
                foreach (var mediaBaseDto in mediasAttachedToTempScanGuid)
                {
                    mediaBaseDto.Parent = scanGuid;

                    //parent is needed for facescan 2D/3D relation. Can not be NULL
                    var message = $"EmendVolumeScanTreeGuids - Ensure consistency: (Patient: {mediaBaseDto.PatientKey}) Set parent of Media {mediaBaseDto.Key} to new scan guid {scanGuid}.";
                    if (!InMigrationMode)
                    {
                        _logger.Info(message);
                    }

                    emendResult.AppendInfo(message);
                    _sidexisRepository.Update(mediaBaseDto);
                }

                return emendResult;
            }

            // Stays Guid.Empty unless a volume adopts an id from desc.xml. Projections are
            // re-parented to this value below, even when it is still empty.
            var volumeRootGuid = Guid.Empty;
            // Series ids come from NGSeriesID in Properties.xml files of a recognised type
            // anywhere below the scan folder. They are sorted ascending and duplicates are kept.
            var seriesIds = FindSeriesId(pathDir);
            if (seriesIds.Count == 0)
            {
                // check for old version
                seriesIds = FindSeriesIdByPmName(pathDir);
                if (seriesIds.Count > 0)
                {
                    // its old version -> it should only contain one volume
                    var volumeDto = volumes.MinBy(x => x.Key);
                    volumes.Remove(volumeDto);

                    // Delete additional volumes
                    foreach (var mediaBaseDto in volumes)
                    {
                        _sidexisRepository.Delete(mediaBaseDto);
                    }

                    // fix
                    volumeDto.Parent = scanGuid; // new xg scan that was created in place of old one
                    // volumeIndex 0 makes the lookup match PMName Volume_000 exactly, because the
                    // index is formatted with three digits.
                    var volumeGuid = SetXgMediaGuidFromXml(pathDir, volumeDto, 0, keepXgGuid: false, result: result);
                    emendResult.CopyFrom(result);
                    emendResult.Result.BoolResult = result.Result;

                    if (volumeGuid.Equals(Guid.Empty))
                    {
                        var message = $"Patient: {volumeDto.PatientKey} - Media: {volumeDto.Key} (Volume) - No volume-data found. Removing dataset...";
                        if (!InMigrationMode)
                        {
                            _logger.Warn(message);
                        }

                        emendResult.AppendWarning(message);
                        _sidexisRepository.Delete(volumeDto);
                    }
                    else
                    {
                        // A successfully matched single volume becomes the initial volume, and its
                        // guid becomes the parent for the projections.
                        volumeDto.IsInitial = true;
                        volumeRootGuid = volumeGuid;
                        _sidexisRepository.Update(volumeDto);
                    }
                }
            }
            else
            {
                // With more series ids than volume records, every record except the lowest-key one
                // is deleted. The loop below then pairs that one record with the first id.
                if (seriesIds.Count > volumes.Count)
                {
                    // something went wrong. There might be a leftover directory from a crash while exporting, or PM1 might have deleted the volume while SIDEXIS is offline.
                    // delete the empty volume structure or the surplus volume structure according to which directories are present. Clone the volume when PM2 needs more directories than exist.

                    // Delete surplus - and clone volume only, when no clone exists
                    var volumeDto = volumes.MinBy(x => x.Key);
                    volumes.Remove(volumeDto);

                    // Delete additional volumes
                    foreach (var mediaBaseDto in volumes)
                    {
                        _sidexisRepository.Delete(mediaBaseDto);
                    }

                    volumes.Clear();
                    volumes.Add(volumeDto);
                }

            {
                // i counts the volumes paired with seriesIds, and this loop runs only when
                // NGSeriesID values were found. Example: ids [0, 2] and volume keys [10, 11] give
                // key 10 PMName Volume_000, and key 11 PMName Volume_002 with FileType
                // XG.Volume.2.
                var i = 0;
                foreach (var volumeDto in volumes)
                {
                    volumeDto.Parent = scanGuid; // new xg scan that was created in place of old one

                    Guid xgVolumeGuid = Guid.Empty;
                    var mediaType = string.Empty;

                    // Volumes beyond the number of series ids get no desc.xml lookup. They can be
                    // kept only by the repair branch.
                    if (i < seriesIds.Count)
                    {
                        var volumeIndex = seriesIds[i];
                        xgVolumeGuid = SetXgMediaGuidFromXml(pathDir, volumeDto, volumeIndex, keepXgGuid: false, result: result);
                        mediaType = $"XG.Volume.{volumeIndex}";
                    }
                    else
                    {
                        // try to repair ...
                        var filePath = GetAbsoluteMediaFolderPath(volumeDto);

                        // to repair the volume it has to have a valid filetype from XV and file
                        var volumeExists = File.Exists(filePath);
                        if (volumeExists)
                        {
                            // some ppl are able to mix v1 with v2 .... 
                            var descriptorDto = _mediaBaseDescriptorDtos.First(x => x.LogicalName == "XRay3D.Projection");
                            volumeDto.Descriptor = descriptorDto;
                            volumeDto.FileType = "XG.RasterImage";
                            continue;
                        }
                    }

                    // Empty here means either no matching Volume_NNN desc.xml was found or there
                    // was no file to repair. The record is then deleted.
                    if (xgVolumeGuid.Equals(Guid.Empty))
                    {
                        var message = $"Patient: {volumeDto.PatientKey} - Media: {volumeDto.Key} (Volume) - No volume-data found. Removing dataset...";
                        if (!InMigrationMode)
                        {
                            _logger.Warn(message);
                        }

                        emendResult.AppendWarning(message);
                        _sidexisRepository.Delete(volumeDto);

                        // do not break, there could be valid volumes after this one. 
                    }
                    else
                    {
                        // Only the first paired volume (i == 0) is initial and supplies
                        // volumeRootGuid. Later ones have IsInitial false and take FileType
                        // XG.Volume.<id> from their series id.
                        volumeDto.IsInitial = (i == 0);
                        if (volumeDto.IsInitial)
                        {
                            volumeRootGuid = xgVolumeGuid;
                        }

                        // fix filetype for clones
                        if (i > 0)
                        {
                            volumeDto.FileType = mediaType;
                        }

                        _sidexisRepository.Update(volumeDto);
                    }

                    i++;
                }
            }
            }

            // Projections are the Image-category nodes of the tree. After this step they hang
            // below the initial volume.
            var projections = volumeScanTree.Where(mediaBaseDto => mediaBaseDto.Descriptor.Category.Equals(MediaCategory.Image)).ToList();

            if (!projections.Any())
            {
                if (!InMigrationMode)
                {
                    _logger.Warn("EmendVolumeScanTreeGuids - No projections in this media tree.");
                }

                emendResult.AppendWarning("EmendVolumeScanTreeGuids - No projections in this media tree.");
                return emendResult;
            }

            foreach (var projection in projections)
            {
                // Each projection looks up its guid by a PMName containing the category name
                // Image. The search starts again at pathDir for every projection.
                projection.Parent = volumeRootGuid;
                SetXgMediaGuidFromXml(pathDir, projection, keepXgGuid: false, result: result);
                emendResult.CopyFrom(result);
                emendResult.Result.BoolResult = result.Result;
                _sidexisRepository.Update(projection);
            }

            return emendResult;
        }
        
        /// <summary>
        /// Finds the hidden data.
        /// </summary>
        /// <param name="rootMediaBaseDto">The root media base dto.</param>
        /// <param name="xgRootMediaBaseDto">The xg root media base dto.</param>
        public Response<FindHiddenDataResponseData> FindHiddenData(MediaBaseDto rootMediaBaseDto, MediaBaseDto xgRootMediaBaseDto)
        {
            // Collects the messages of DetectHiddenElements. Fresh responses replace it before
            // each rearrange call below.
            var result = new Response<bool>{Succeeded = true, Result = true};

            var findHiddenDataResult = new Response<FindHiddenDataResponseData>{Succeeded = true, Result = new FindHiddenDataResponseData()};
            // Only folder-category roots are searched. Otherwise an empty successful result is
            // returned and nothing is inserted.
            if (rootMediaBaseDto == null || !rootMediaBaseDto.Descriptor.Category.Equals(MediaCategory.Folder))
            {
                // can not detect hidden data
                return findHiddenDataResult;
            }

            findHiddenDataResult.AppendInfo("Searching for hidden data...");

            // The search folder comes from the second argument, which MigrateScan sets to the
            // XRay3D.Scan node or, failing that, to the root.
            var pathOfXgScanNode = new DirectoryInfo(GetDirectoryWithoutExtension(GetAbsoluteMediaFolderPath(xgRootMediaBaseDto)));
            // Every record returned is new and unsaved. rootMediaBaseDto.Guid is used as RootNode
            // for volumes and as Parent for FS.Scan records.
            var hiddenMediaBaseDtos = DetectHiddenElements(pathOfXgScanNode, rootMediaBaseDto.Guid, result);
            findHiddenDataResult.CopyFrom(result);
            findHiddenDataResult.Result.BoolResult = result.Result;

            var message = "Searching for hidden data done.";
            findHiddenDataResult.AppendInfo(message);
            findHiddenDataResult.AppendInfo("Validating found elements...");

            if (!InMigrationMode)
            {
                _logger.Info(message);
                _logger.Info("Validating found elements...");
            }

            if (hiddenMediaBaseDtos.Count > 0)
            {
                var removeHiddenMediaBaseDtos = new List<MediaBaseDto>();

                foreach (var hiddenMediaBaseDto in hiddenMediaBaseDtos)
                {
                    // PatientKey must be set first because both IsMediaKnown and
                    // HasFoundMediaDifferentRootNode filter by it.
                    hiddenMediaBaseDto.PatientKey = rootMediaBaseDto.PatientKey;
                    // Known media under the same root are dropped from the insert list. Known
                    // media under another root stay in it and get a new guid from the in-use check
                    // below, since their guid is already stored.
                    if (IsMediaKnown(hiddenMediaBaseDto))
                    {
                        if (HasFoundMediaDifferentRootNode(hiddenMediaBaseDto, rootMediaBaseDto))
                        {
                            findHiddenDataResult.AppendInfo("Patient: {0} - hidden media({1}) {2} already known but associated to another root node {3}. Keep it and use a new created guid...", 
                                rootMediaBaseDto.PatientKey, 
                                hiddenMediaBaseDto.Descriptor.Category, 
                                hiddenMediaBaseDto.Guid, 
                                rootMediaBaseDto.Guid);
                        }
                        else
                        {
                            findHiddenDataResult.AppendInfo("Patient: {0} - hidden media({1}) {2} already known. Continue processing...", 
                                rootMediaBaseDto.PatientKey, 
                                hiddenMediaBaseDto.Descriptor.Category, 
                                hiddenMediaBaseDto.Guid);

                            // Guid already in usage, but media is known -> all ok -> continue with next media
                            removeHiddenMediaBaseDtos.Add(hiddenMediaBaseDto); // mark that it should not be updated. Its already set in DB
                            continue;
                        }
                    }

                    var originalGuid = hiddenMediaBaseDto.Guid;

                    // check guid in usage
                    if (IsMediaGuidInUse(originalGuid))
                    {
                        hiddenMediaBaseDto.Guid = Guid.NewGuid();
                        message = $"Patient: {rootMediaBaseDto.PatientKey} - Media: {rootMediaBaseDto.Key} - Guid {originalGuid} already in use. Created new guid: {hiddenMediaBaseDto.Guid}";
                        if (!InMigrationMode)
                        {
                            _logger.Info(message);
                        }

                        findHiddenDataResult.AppendInfo(message);

                        var guidToChange =
                            hiddenMediaBaseDtos.Where(x => x.Parent.Equals(originalGuid))
                                .ToList();
                        if (guidToChange.IsNotNullOrEmpty())
                        {
                            // change Parent of these Media to new Guid
                            foreach (var changeMedia in guidToChange)
                            {
                                changeMedia.Parent = hiddenMediaBaseDto.Guid;
                                message = $"Patient: {rootMediaBaseDto.PatientKey} - Media:{changeMedia.Key} - Switching ParentGuid from {originalGuid} to guid {hiddenMediaBaseDto.Guid}";
                                if (!InMigrationMode)
                                {
                                    _logger.Info(message);
                                }

                                findHiddenDataResult.AppendInfo(message);
                            }
                        }
                    }
                }

                // Removal happens after the loop because a List cannot be modified while foreach
                // enumerates it.
                foreach (var removeHiddenMediaBaseDto in removeHiddenMediaBaseDtos)
                {
                    hiddenMediaBaseDtos.Remove(removeHiddenMediaBaseDto);
                }

                message = "Validation done.";
                findHiddenDataResult.AppendInfo(message);
                if (!InMigrationMode)
                {
                    _logger.Info(message);
                }

                if (hiddenMediaBaseDtos.Count > 0)
                {
                    message = "Updating database...";
                    findHiddenDataResult.AppendInfo(message);
                    if (!InMigrationMode)
                    {
                        _logger.Info(message);
                    }
                }

                // Each remaining item takes over order, anatomic regions, outsourcing, deletion
                // and visibility state from the root before it is inserted.
                foreach (var hiddenMediaBaseDto in hiddenMediaBaseDtos)
                {
                    hiddenMediaBaseDto.OrderId = rootMediaBaseDto.OrderId;
                    hiddenMediaBaseDto.PreviewFilePath = string.Empty;
                    hiddenMediaBaseDto.AnatomicRegions = rootMediaBaseDto.AnatomicRegions;
                    // Volumes are not initial and hang below the chosen XRay3D.Scan node, with
                    // FilePath set to the root's path plus .TIF. Every other kind is initial and
                    // gets the root as RootNode and the root's creation time.
                    if (hiddenMediaBaseDto.Descriptor.Category == MediaCategory.Volume)
                    {
                        hiddenMediaBaseDto.IsInitial = false;
                        hiddenMediaBaseDto.FilePath = rootMediaBaseDto.FilePath + ".TIF"; // SIDEXIS sets .tif as name extension of XG media. Polyclinic 2.0.2 mixes up guids and mediatype. So let Sidexis decide.
                        hiddenMediaBaseDto.Parent = xgRootMediaBaseDto.Guid;
                    }
                    else
                    {
                        hiddenMediaBaseDto.IsInitial = true;
                        hiddenMediaBaseDto.CreationTimeStamp = rootMediaBaseDto.CreationTimeStamp;
                        hiddenMediaBaseDto.RootNode = rootMediaBaseDto.Guid;
                    }

                    hiddenMediaBaseDto.OutsourcedDate = rootMediaBaseDto.OutsourcedDate;
                    hiddenMediaBaseDto.OutsourcedFile = string.Empty;
                    hiddenMediaBaseDto.OutsourcedLocation = rootMediaBaseDto.OutsourcedLocation;
                    hiddenMediaBaseDto.OutsourcingType = rootMediaBaseDto.OutsourcingType;
                    hiddenMediaBaseDto.OutsourcingVolume = rootMediaBaseDto.OutsourcingVolume;
                    hiddenMediaBaseDto.InsourcedDate = rootMediaBaseDto.InsourcedDate;
                    hiddenMediaBaseDto.DeletionDate = rootMediaBaseDto.DeletionDate;
                    hiddenMediaBaseDto.IsDeleted = rootMediaBaseDto.IsDeleted;
                    hiddenMediaBaseDto.IsHidden = rootMediaBaseDto.IsHidden;
                    hiddenMediaBaseDto.InsertionTimeStamp = rootMediaBaseDto.InsertionTimeStamp;

                    _sidexisRepository.Insert(hiddenMediaBaseDto);

                    message = $"Hidden media added: Key {hiddenMediaBaseDto.Key} - Category {hiddenMediaBaseDto.Descriptor.Category} - Guid: {hiddenMediaBaseDto.Guid} - Name: {hiddenMediaBaseDto.Name} - Parent: {hiddenMediaBaseDto.Parent}";
                    // VolumeFound is set only for the exact file type XG.Volume. DetailVolumeFound
                    // is set for numbered types such as XG.Volume.2.
                    if (hiddenMediaBaseDto.Descriptor.Category == MediaCategory.Volume)
                    {
                        // Mark Volumes as found
                        if (hiddenMediaBaseDto.FileType == "XG.Volume")
                        {
                            findHiddenDataResult.Result.VolumeFound = true;
                        }

                        if (hiddenMediaBaseDto.FileType.Contains("XG.Volume."))
                        {
                            findHiddenDataResult.Result.DetailVolumeFound = true;
                        }

                        // Mark FS.Mesh as found
                        if (hiddenMediaBaseDto.Descriptor.Category == MediaCategory.Mesh)
                        {
                            findHiddenDataResult.Result.FacescanFound = true;
                        }
                    }

                    if (!InMigrationMode)
                    {
                        _logger.Info(message);
                    }

                    findHiddenDataResult.AppendInfo(message);
                }

                if (hiddenMediaBaseDtos.Count > 0)
                {
                    message = "Updating done...";
                    findHiddenDataResult.AppendInfo(message);
                    if (!InMigrationMode)
                    {
                        _logger.Info(message);
                    }
                }

                // An inserted FS.Scan triggers moving the FS.Projection records below its surface.
                // Each rearrange call gets a fresh Response, so earlier messages are not passed
                // into it.
                var facescan = hiddenMediaBaseDtos.Where(x => x.Descriptor.LogicalName.Equals("FS.Scan")).FirstOrDefault();
                if (facescan != null)
                {
                    result = new Response<bool>{Succeeded = true, Result = true};
                    RearrangeFsProjections(facescan, result);
                    findHiddenDataResult.CopyFrom(result);
                    findHiddenDataResult.Result.BoolResult = result.Result;
                }

                // The first inserted record with file type XG.Volume triggers re-parenting of the
                // Image-category records that share its parent.
                if (hiddenMediaBaseDtos.Any(x => x.FileType == "XG.Volume"))
                {
                    var xgVolume = hiddenMediaBaseDtos.Where(x => x.FileType == "XG.Volume").FirstOrDefault();
                    if (xgVolume != null)
                    {
                        result = new Response<bool>{Succeeded = true, Result = true};
                        Rearrange3DProjections(xgVolume, result);
                        findHiddenDataResult.CopyFrom(result);
                        findHiddenDataResult.Result.BoolResult = result.Result;
                    }
                }
            }

            return findHiddenDataResult;
        }

        /// <summary>
        /// Determines whether [contains raw scan].
        /// </summary>
        /// <param name="mediaBaseDto">The media base dto.</param>
        /// <returns><c>true</c> if [contains raw scan] [the specified parent].</returns>
        public bool Contains2DRawComposite(MediaBaseDto mediaBaseDto)
        {
            // Only Image-category records qualify. The search covers the folder named after the
            // record's file without extension and all folders below it.
            if (mediaBaseDto == null || mediaBaseDto.Descriptor.Category != MediaCategory.Image)
            {
                return false; // not valid media object
            }

            var pathOfXgScanNode = GetDirectoryWithoutExtension(GetAbsoluteMediaFolderPath(mediaBaseDto));
            if (pathOfXgScanNode.IsNullOrEmpty())
            {
                return false;
            }

            var pathDir = new DirectoryInfo(pathOfXgScanNode);
            return Contains2DRawComposite(pathDir);
        }

        /// <summary>
        /// Generates the missing2 D nodes.
        /// </summary>
        /// <param name="mediaBaseDto">The media base dto.</param>
        public void GenerateMissing2DNodes(MediaBaseDto mediaBaseDto)
        {
            // Nothing is created unless a Properties.xml below the record's folder carries the
            // raw-composite type id.
            if (Contains2DRawComposite(mediaBaseDto))
            {
                // The new XRay2D.Scan node copies patient, order, regions, timestamps, and
                // outsourcing and deletion state from the composite. Its FilePath is the
                // composite's relative path without extension, e.g. A\B.TIF becomes A\B, and its
                // Name uses the culture-dependent short time format.
                var root2dScan = new MediaBaseDto
                {
                    Guid = Guid.NewGuid(),
                    PatientKey = mediaBaseDto.PatientKey,
                    Name = $"2D Raw Scan {mediaBaseDto.CreationTimeStamp.ToShortTimeString()}",
                    CreationTimeStamp = mediaBaseDto.CreationTimeStamp,
                    PreviewFilePath = string.Empty,
                    OrderId = mediaBaseDto.OrderId,
                    Descriptor = _mediaBaseDescriptorDtos.FirstOrDefault(x => x.LogicalName.Equals("XRay2D.Scan")),
                    FilePath = GetDirectoryWithoutExtension(mediaBaseDto.FilePath),
                    AnatomicRegions = mediaBaseDto.AnatomicRegions,
                    IsInitial = true,
                    OutsourcedDate = mediaBaseDto.OutsourcedDate,
                    OutsourcedFile = mediaBaseDto.OutsourcedFile,
                    OutsourcedLocation = mediaBaseDto.OutsourcedLocation,
                    OutsourcingType = mediaBaseDto.OutsourcingType,
                    OutsourcingVolume = mediaBaseDto.OutsourcingVolume,
                    InsourcedDate = mediaBaseDto.InsourcedDate,
                    IsDeleted = mediaBaseDto.IsDeleted,
                    IsHidden = mediaBaseDto.IsHidden,
                    InsertionTimeStamp = mediaBaseDto.InsertionTimeStamp,
                    DeletionDate = mediaBaseDto.DeletionDate
                };

                // The new node is its own RootNode, which makes it the top of a separate tree. The
                // composite is then moved below it as both Parent and RootNode.
                root2dScan.RootNode = root2dScan.Guid;

                // new scan node
                _sidexisRepository.Insert(root2dScan);

                // attach raw composite to new node
                mediaBaseDto.Parent = root2dScan.Guid;
                mediaBaseDto.RootNode = root2dScan.Guid;
                // This update follows the insert, so the composite is saved only after its new
                // parent exists.
                _sidexisRepository.Update(mediaBaseDto);
            }
        }

        /// <summary>
        /// Cleanups the scan nodes
        /// </summary>
        /// <param name="parent">XG Scan node.</param>
        public Response<bool> CleanupScanNodes(MediaBaseDto parent)
        {
            var result = new Response<bool>{Succeeded = true, Result = true};

            // Get all children of old scannode
            var searchByParent = new AndQueryList().AddQueryEntry("Parent", parent.Guid);

            // The list of children is shrunk in memory as unused nodes are deleted. Whatever
            // remains decides whether the parent is removed at the end.
            var firstLevelChildren = _sidexisRepository.Search<MediaBaseDto>(searchByParent);
            if (firstLevelChildren.IsNotNullOrEmpty())
            {
                // Only XRay3D.Scan children are restructured. Other children are left as they are
                // and count towards keeping the parent.
                var xrayRevolutionNode = firstLevelChildren.Where(child => child.Descriptor.LogicalName.Equals("XRay3D.Scan")).ToList();
                if (xrayRevolutionNode.IsNotNullOrEmpty())
                {
                    if (xrayRevolutionNode.Count > 1)
                    {
                        // something is wrong. More than one 3d-scan node
                        var message = $"Patient: {parent.PatientKey} - More than one XRay3D.Scan Node on ParentNode {parent.Key} found";
                        if (!InMigrationMode)
                        {
                            _logger.Warn(message);
                        }

                        result.AppendWarning(message);
                    }

                    foreach (var xray3DScanDto in xrayRevolutionNode)
                    {
                        var queryXrayScanNode = new AndQueryList().AddQueryEntry("Parent", xray3DScanDto.Guid);

                        var xray3dScanNodes = _sidexisRepository.Search<MediaBaseDto>(queryXrayScanNode);
                        // An XRay3D.Scan node without children is deleted. If an FS.Scan sibling
                        // exists, findings on the deleted node move to the FS.Surface of the same
                        // root tree, and the FS.Scan takes over the deleted node's FilePath.
                        if (xray3dScanNodes.Count == 0)
                        {
                            // Nuclear: XRay3D.Scan nodes unused.
                            // Should only happen with the special sidexis type (facescan only) and also with XV 2.0 metadata. Reuse the node to attach facescan.

                            var message = $"Patient: {xray3DScanDto.PatientKey} - Removing unused 3D-Scan node Id: {xray3DScanDto.Key} - ParentGuid {xray3DScanDto.Parent}";
                            if (!InMigrationMode)
                            {
                                _logger.Info(message);
                            }

                            result.AppendInfo(message);

                            // SingleOrDefault expects at most one FS.Scan sibling and throws
                            // InvalidOperationException when there are several.
                            var fsScanNode = firstLevelChildren.SingleOrDefault(child => child.Descriptor.LogicalName.Equals("FS.Scan"));
                            if (fsScanNode != null)
                            {
                                // facescan
                                // check findings attached
                                var findingsSingle = GetFindings(xray3DScanDto);
                                if (findingsSingle != null && findingsSingle.Count > 0)
                                {
                                    // check facescans that are already known
                                    var queryFaceScanNodes = new AndQueryList().AddQueryEntry("RootNode", xray3DScanDto.RootNode);

                                    // FS.Surface is searched among all records sharing the deleted
                                    // node's RootNode. If none exists, the findings are not
                                    // changed.
                                    var faceScanNode = _sidexisRepository.Search<MediaBaseDto>(queryFaceScanNodes).SingleOrDefault(child => child.Descriptor.LogicalName.Equals("FS.Surface"));
                                    if (faceScanNode != null)
                                    {
                                        foreach (var finding in findingsSingle)
                                        {
                                            // attach findings to facescan
                                            finding.AssociatedMediaId = faceScanNode.Key;
                                            _sidexisRepository.Update(finding);
                                            message = $"Patient: {faceScanNode.PatientKey} - Xray3d.Scan {xray3DScanDto.Key} node has findings. Attach finding: {finding.Key} to facescan: {faceScanNode.Key}";
                                            if (!InMigrationMode)
                                            {
                                                _logger.Info(message);
                                            }

                                            result.AppendInfo(message);
                                        }
                                    }
                                }

                                // fix invalid fs.scan
                                fsScanNode.FilePath = xray3DScanDto.FilePath;
                                _sidexisRepository.Save(fsScanNode);
                                message = $"Patient: {xray3DScanDto.PatientKey} - Facescan only: Switching filepath {xray3DScanDto.FilePath} of not used Xray3d.Scan node to FS.ScanNode {fsScanNode.Key}.";
                                if (!InMigrationMode)
                                {
                                    _logger.Info(message);
                                }

                                result.AppendInfo(message);
                            }

                            _sidexisRepository.Delete(xray3DScanDto);
                            // Removing the node from the in-memory list lets the final check
                            // delete the parent when this was its only child.
                            firstLevelChildren.Remove(xray3DScanDto);
                        }
                        else
                        {
                            // revolution+facescan - OR - fvol 2.0
                            var volumeOfScan = xray3dScanNodes.Where(x => x.Descriptor.LogicalName.Equals("XRay3D.Volume")).FirstOrDefault();
                            if (volumeOfScan != null)
                            {
                                var findingsSingle = GetFindings(xray3DScanDto);
                                if (findingsSingle != null && findingsSingle.Count > 0)
                                {
                                    foreach (var finding in findingsSingle)
                                    {
                                        // attach findings to volume
                                        finding.AssociatedMediaId = volumeOfScan.Key;
                                        _sidexisRepository.Update(finding);
                                        var message = $"Patient: {volumeOfScan.PatientKey} - Xray3d.Scan {xray3DScanDto.Key} node has findings. Attach finding: {finding.Key} to volume: {volumeOfScan.Key}";
                                        if (!InMigrationMode)
                                        {
                                            _logger.Info(message);
                                        }

                                        result.AppendInfo(message);
                                    }
                                }

                                // relink all projections to volume 
                                var projectionsOfScan = xray3dScanNodes.Where(child => child.Descriptor.Category.Equals(MediaCategory.Image) && child.Parent == xray3DScanDto.Guid).ToList();
                                foreach (var projection in projectionsOfScan)
                                {
                                    projection.Parent = volumeOfScan.Guid;
                                    _sidexisRepository.Save(projection);
                                }
                            }
                        }
                    }
                }
            }

            // A parent with no remaining first-level children is deleted. This includes a parent
            // whose only children were unused XRay3D.Scan nodes removed above.
            if (!firstLevelChildren.Any())
            {
                // No child-nodes -> remove parent node
                var message = $"Patient: {parent.PatientKey} - Scan: {parent.Key} has no children and was removed.";
                if (!InMigrationMode)
                {
                    _logger.Warn(message);
                }

                result.AppendWarning(message);
                _sidexisRepository.Delete(parent);
            }

            return result;
        }

        


        /// <summary>
        /// Detects the hidden elements on the specified root path.
        /// </summary>
        /// <param name="root">the root where to start search with (normally XG Scan Node path)</param>
        /// <param name="rootGuid">the guid of the scan node</param>
        /// <param name="result">The result.</param>
        /// <returns>returns recursively found media base dtos (already connected to root element)</returns>
        private IList<MediaBaseDto> DetectHiddenElements(DirectoryInfo root, Guid rootGuid, Response<bool> result)
        {
            // Stays null when access is denied. In that case this folder and everything below it
            // are skipped, with a warning.
            FileInfo[] filesProperties = null;
            IList<MediaBaseDto> foundMediaBaseDtos = new List<MediaBaseDto>();
            try
            {
                filesProperties = root.GetFiles(PROPERTIES_XML_FILENAME);
            }
            catch (UnauthorizedAccessException e)
            {
                var message = $"Could not detect hidden elements. Check file permissions. Error: {e.Message}";
                if (!InMigrationMode)
                {
                    _logger.Warn(message);
                }

                result.AppendWarning(message);
            }
            catch (DirectoryNotFoundException)
            {
                // A missing folder yields an empty list, so a scan without a folder on disk simply
                // has no hidden media.
                return foundMediaBaseDtos;
            }

            if (filesProperties != null)
            {
                // At most one record per folder comes from its Properties.xml, and an empty file
                // array gives null.
                var foundDtoProperties = ExtractDtoFromPropertiesXmls(filesProperties, rootGuid, result);
                if (foundDtoProperties != null)
                {
                    foundMediaBaseDtos.Add(foundDtoProperties);
                }

                // Descends into every subfolder with the same rootGuid, so records from all depths
                // are tied to the same root.
                foreach (var directory in root.GetDirectories())
                {
                    foundMediaBaseDtos.AddRange(DetectHiddenElements(directory, rootGuid, result));
                }
            }

            return foundMediaBaseDtos;
        }

        /// <summary>
        /// Sets the GUID of the media from the desc.xml files found below the specified root.
        /// </summary>
        /// <param name="root">The root directory to search.</param>
        /// <param name="mediaBaseDto">The media base dto.</param>
        /// <param name="volumeIndex">The volume index (used for volumes only).</param>
        /// <param name="keepXgGuid">if set to <c>true</c> the found guid is used even if it is already in use.</param>
        /// <param name="result">The result.</param>
        /// <returns>The guid of the media or <see cref="Guid.Empty"/> if nothing was found.</returns>
        private Guid SetXgMediaGuidFromXml(DirectoryInfo root, MediaBaseDto mediaBaseDto, int? volumeIndex = null, bool keepXgGuid = false, Response<bool> result = null)
        {
            // Callers that do not need the messages pass no response, and a local one absorbs
            // them.
            if (result == null)
            {
                result = new Response<bool>{Succeeded = true, Result = true};
            }

            FileInfo[] filesDesc = null;
            try
            {
                // Only UnauthorizedAccessException is handled here. It leaves filesDesc null, so
                // this folder and its subfolders are skipped and this branch returns Guid.Empty.
                filesDesc = root.GetFiles(DESCRIPTION_XML_FILENAME);
            }
            catch (UnauthorizedAccessException e)
            {
                if (!InMigrationMode)
                {
                    _logger.Error(e.Message);
                }

                result.AppendError(e);
            }

            var foundGuid = Guid.Empty;
            if (filesDesc != null)
            {
                // The category name is the default PMName fragment to match. Two facescan
                // descriptors map to other fragments: FS.Mesh to Mesh and FS.Surface to FS.Reco.
                var mediaType = mediaBaseDto.Descriptor.Category.ToString();
                if (mediaBaseDto.Descriptor.LogicalName.Equals("FS.Mesh"))
                {
                    mediaType = MediaCategory.Mesh.ToString();
                }

                if (mediaBaseDto.Descriptor.LogicalName.Equals("FS.Surface"))
                {
                    mediaType = "FS.Reco";
                }

                foreach (var fileInfo in filesDesc)
                {
                    // Each desc.xml is expected to have a FOLDERDESC root. Elements on the
                    // document sees only the root element, so files with another root are skipped
                    // by the check below.
                    var xDocument = XDocument.Load(fileInfo.FullName);
                    if (xDocument.Root == null)
                    {
                        continue;
                    }

                    if (!xDocument.Elements("FOLDERDESC").Attributes("PMName").Select(el => el.Value).Any())
                    {
                        continue;
                    }

                    string xgGuidString = null;
                    if (xDocument.Elements("FOLDERDESC").Select(node => node.Attribute("PMName").Value).FirstOrDefault() != null)
                    {
                        try
                        {
                            // Matching rules: FS.Scan needs PMName FS.Scan, and XRay3D.Scan needs
                            // Scan. Other volumes need Volume_ plus the index in three digits, so
                            // index 2 gives Volume_002. Everything else needs a PMName containing
                            // the fragment chosen above.
                            Func<string, bool> matchesPmName;
                            if (mediaBaseDto.Descriptor.LogicalName == "FS.Scan")
                            {
                                matchesPmName = pmName => pmName == "FS.Scan";
                            }
                            else if (mediaBaseDto.Descriptor.LogicalName == "XRay3D.Scan")
                            {
                                matchesPmName = pmName => pmName == "Scan";
                            }
                            else if (mediaBaseDto.Descriptor.Category == MediaCategory.Volume)
                            {
                                var volumePmName = string.Format("Volume_{0:D3}", volumeIndex);
                                matchesPmName = pmName => pmName == volumePmName;
                            }
                            else
                            {
                                matchesPmName = pmName => pmName.Contains(mediaType);
                            }

                            // Takes the id of the first matching FOLDERDESC. A missing id
                            // attribute throws, which is turned into a warning, and the guid stays
                            // unchanged.
                            xgGuidString = xDocument.Elements("FOLDERDESC")
                                .Where(node => matchesPmName(node.Attribute("PMName").Value))
                                .Select(node => node.Attribute("id").Value)
                                .FirstOrDefault();
                        }
                        catch (Exception)
                        {
                            var message = $"Couldn't find ID attribute in desc.xml ({fileInfo.FullName}). Using new guid.)";
                            if (!InMigrationMode)
                            {
                                _logger.Warn(message);
                            }

                            result.AppendWarning(message);
                        }
                    }

                    // An id that does not parse is treated like no match, and the search goes on.
                    if (xgGuidString != null && Guid.TryParse(xgGuidString, out var xgGuid))
                    {
                        // Free ids are adopted, and ids already in use are adopted only with
                        // keepXgGuid. The current guid is returned either way, so a non-empty
                        // result means a matching id was found, not that it was taken.
                        if (!IsMediaGuidInUse(xgGuid))
                        {
                            mediaBaseDto.Guid = xgGuid;
                        }
                        else if (keepXgGuid)
                        {
                            mediaBaseDto.Guid = xgGuid;
                        }
                        else
                        {
                            var message = $"Patient {mediaBaseDto.PatientKey} - Media: {mediaBaseDto.Key} - GUID is already in use: {xgGuid}. Using new guid: {mediaBaseDto.Guid}.";
                            if (!InMigrationMode)
                            {
                                _logger.Warn(message);
                            }

                            result.AppendWarning(message);
                        }

                        return mediaBaseDto.Guid;
                    }
                }

                // Subfolders are searched depth-first in enumeration order, and the first
                // non-empty guid ends the search.
                foreach (var directory in root.GetDirectories())
                {
                    foundGuid = SetXgMediaGuidFromXml(directory, mediaBaseDto, volumeIndex, keepXgGuid, result);
                    if (!foundGuid.Equals(Guid.Empty))
                    {
                        return foundGuid;
                    }
                }
            }

            return foundGuid;
        }

        /// <summary>
        /// Extracts the MediaBaseDtos from Properties.xml files.
        /// </summary>
        /// <param name="files">The files.</param>
        /// <param name="rootGuid">The root GUID.</param>
        /// <param name="result">The result.</param>
        /// <returns>found MediaBaseDto or <c>null</c></returns>
        private MediaBaseDto ExtractDtoFromPropertiesXmls(IEnumerable<FileInfo> files, Guid rootGuid, Response<bool> result)
        {
            // Returns on the first file, trying the facescan kinds first and the volume check
            // second. Later files in the array are not examined.
            foreach (var fileInfo in files)
            {
                // 1. read Properties.xml in search for DescriptorLogicalName
                var foundFacescanMediaBaseDto = GetFacescanDto(rootGuid, fileInfo, result);
                if (foundFacescanMediaBaseDto != null)
                {
                    // Facescan found
                    return foundFacescanMediaBaseDto;
                }

                // Try to find volume
                return GetVolumeDto(rootGuid, fileInfo, result);
            }

            return null;
        }

        /// <summary>
        /// Gets the volume dto.
        /// </summary>
        /// <param name="rootGuid">The root GUID.</param>
        /// <param name="fi">The fi.</param>
        /// <param name="result">The result.</param>
        /// <returns>MediaBaseDto</returns>
        private MediaBaseDto GetVolumeDto(Guid rootGuid, FileInfo fi, Response<bool> result)
        {
            var doc = XDocument.Load(fi.FullName);
            if (doc.Root == null)
            {
                return null;
            }

            // The three properties are read independently. Each lookup takes the first PROPERTY
            // with the given name.
            var pmFormat =
                doc.Root.Descendants("PROPERTIES")
                    .Descendants("PROPERTY")
                    .Where(node => node.Attribute("name").Value.Equals("NGVolumeType"))
                    .Select(node => node.Attribute("value").Value)
                    .FirstOrDefault();

            var volumeId =
                doc.Root.Descendants("PROPERTIES")
                    .Descendants("PROPERTY")
                    .Where(node => node.Attribute("name").Value.Equals("NGSeriesID"))
                    .Select(node => node.Attribute("value").Value)
                    .FirstOrDefault();

            var typeId =
                doc.Root.Descendants("PROPERTIES")
                    .Descendants("PROPERTY")
                    .Where(node => node.Attribute("name").Value.Equals("NGTypeID"))
                    .Select(node => node.Attribute("value").Value)
                    .FirstOrDefault();

            // A file counts as a volume when it has both NGVolumeType and NGSeriesID, or when its
            // NGTypeID equals one fixed type id. Anything else returns null, and the folder scan
            // continues.
            if ((pmFormat == null || volumeId == null) && (typeId == null || typeId != "{C45CDEF0-48FE-4516-89A7-000000000002}"))
            {
                // not a valid volume dto. Not detected to be valid in XG (no volume id) - or not a volume identified by 3D XRay manager
                return null; // -> continue searching
            }

            var isOldVolume = !(volumeId is object); // has no type-id -> valid xg1 file
            // NGVolumeType Detail with NGSeriesID 3 gives XG.Volume.3, and Detail without a series
            // id gives XG.Volume.1. Any other volume type gives XG.Volume. For older volumes,
            // ExtractVolumeData may still replace the number with the one from PMName.
            var fileTypeName = pmFormat == "Detail" ? isOldVolume ? $"XG.Volume.{(isOldVolume ? "1" : volumeId)}" : $"XG.Volume.{volumeId}" : "XG.Volume";

            // Starts with a fresh guid. ExtractVolumeData replaces it with the desc.xml id when
            // one parses.
            var mediaBaseDto = new MediaBaseDto
            {
                Guid = Guid.NewGuid(),
                RootNode = rootGuid,
                FileType = fileTypeName
            };
            if (fi.DirectoryName is object)
            {
                // Reads desc.xml of the same folder. A document without a root element rejects the
                // volume.
                if (!ExtractVolumeData(fi.DirectoryName, mediaBaseDto, isOldVolume))
                {
                    return null;
                }
            }

            // The descriptor is set after the desc.xml step and before name and time are refined
            // from the subfolders.
            mediaBaseDto.Descriptor = _mediaBaseDescriptorDtos.FirstOrDefault(x => x.LogicalName.Equals("XRay3D.Volume"));

            if (fi.Directory is object)
            {
                // Values from subfolder Properties.xml files override the name and creation time
                // taken from desc.xml.
                ExtractAdditionalVolumeData(fi, mediaBaseDto);
            }

            var message = $"Volume detected. Volume name: {mediaBaseDto.Name}, GUID: {mediaBaseDto.Guid}";
            if (!InMigrationMode)
            {
                _logger.Info(message);
            }

            result.AppendInfo(message);
            return mediaBaseDto;
        }

        /// <summary>
        /// Extracts the volume data.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="volumeDto">The volume dto.</param>
        /// <param name="isOldVolume"></param>
        private bool ExtractVolumeData(string path, MediaBaseDto volumeDto, bool isOldVolume)
        {
            var filename = Path.Combine(path, DESCRIPTION_XML_FILENAME);
            var descriptionDocument = XDocument.Load(filename);
            if (descriptionDocument.Root == null)
            {
                return false;
            }

            // Attributes of the root element are read in document order, and unknown attributes
            // are ignored.
            foreach (var attribute in descriptionDocument.Root.Attributes())
            {
                var attributeName = attribute.Name.LocalName;
                switch (attributeName)
                {
                    case "PMName":
                        volumeDto.Name = attribute.Value;
                        if (isOldVolume)
                        {
                            // Substring(7) skips the seven characters of a prefix such as Volume_.
                            // Volume_003 gives 3 and FileType XG.Volume.3, while zero or a
                            // non-numeric tail keeps the earlier file type.
                            if (int.TryParse(attribute.Value.Substring(7), out var volumeNumber) && volumeNumber > 0)
                            {
                                volumeDto.FileType = $"XG.Volume.{volumeNumber}";
                            }
                        }

                        break;
                    case "id":
                        // An id that is empty or does not parse keeps the guid set by the caller.
                        Guid.TryParse(attribute.Value, out var parsedGuid);
                        if (parsedGuid != Guid.Empty)
                        {
                            volumeDto.Guid = parsedGuid;
                        }

                        break;
                    case "lastmodify":
                        var strVal = attribute.Value;
                        if (strVal.IsNotNullOrEmpty())
                        {
                            // Parsed with the current culture's date rules. A failure keeps the
                            // previous CreationTimeStamp.
                            if (DateTime.TryParse(strVal, out var resultDateTime))
                            {
                                volumeDto.CreationTimeStamp = resultDateTime; // Polyclinic1: last modify at local X-Ray machine. If root mismatch this might be wrong in Sidexis logic, but should be correct on site.
                            }
                        }

                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Extracts the additional volume data.
        /// </summary>
        /// <param name="fi">The fi.</param>
        /// <param name="volumeDto">The volume dto.</param>
        private void ExtractAdditionalVolumeData(FileInfo fi, MediaBaseDto volumeDto)
        {
            if (fi.Directory != null)
            {
                // Only the direct subfolders of the volume folder are read. When several carry
                // values, the last folder enumerated wins.
                foreach (var directoryInfo in fi.Directory.GetDirectories())
                {
                    foreach (var fileInfo in directoryInfo.GetFiles(PROPERTIES_XML_FILENAME))
                    {
                        var propertiesDocument = XDocument.Load(fileInfo.FullName);
                        if (propertiesDocument.Root != null)
                        {
                            // date and time of Volume known. 
                            var ngDateInfoString = propertiesDocument.Root.Descendants("PROPERTIES")
                                .Descendants("PROPERTY")
                                .Where(node => node.Attribute("name").Value.Equals("NGDataDescription"))
                                .Select(node => node.Attribute("value").Value)
                                .FirstOrDefault(); // = "<TimeStamp>201511111816</TimeStamp>"
                            if (ngDateInfoString.IsNotNullOrEmpty() && ngDateInfoString is object)
                            {
                                // The stamp is cut out between the tags: 11 is the length of
                                // <TimeStamp>, so the substring starts right after it and runs to
                                // the closing tag. A missing tag skips this subfolder, including
                                // its NGVolumeName.
                                var startIndex = ngDateInfoString.IndexOf("<TimeStamp>", StringComparison.InvariantCulture);
                                if (startIndex == -1)
                                {
                                    continue;
                                }

                                var endindex = ngDateInfoString.IndexOf("</TimeStamp>", StringComparison.InvariantCulture);
                                if (endindex == -1)
                                {
                                    continue;
                                }

                                var length = endindex - (startIndex + 11);
                                // Exactly twelve digits in yyyyMMddHHmm are accepted. On failure
                                // TryParseExact yields DateTime.MinValue, which the next check
                                // filters out.
                                DateTime.TryParseExact(ngDateInfoString.Substring(startIndex + 11, length), "yyyyMMddHHmm", CultureInfo.InvariantCulture, DateTimeStyles.None, out var timeStamp);
                                if (!timeStamp.Equals(DateTime.MinValue))
                                {
                                    //XG2
                                    volumeDto.CreationTimeStamp = timeStamp; // local SIDEXIS time
                                }
                            }

                            var ngVolumeName = propertiesDocument.Root.Descendants("PROPERTIES")
                                .Descendants("PROPERTY")
                                .Where(node => node.Attribute("name").Value.Equals("NGVolumeName"))
                                .Select(node => node.Attribute("value").Value)
                                .FirstOrDefault();
                            // A non-empty NGVolumeName replaces the PMName used as the name so
                            // far.
                            if (ngVolumeName.IsNotNullOrEmpty())
                            {
                                volumeDto.Name = ngVolumeName;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the facescan dto.
        /// </summary>
        /// <param name="rootGuid">The root GUID.</param>
        /// <param name="fi">The fi.</param>
        /// <param name="result">The result.</param>
        /// <returns>FacescanDto</returns>
        private MediaBaseDto GetFacescanDto(Guid rootGuid, FileInfo fi, Response<bool> result)
        {
            var doc = XDocument.Load(fi.FullName);
            if (doc.Root == null)
            {
                return null;
            }

            // if media has media type facescan -> build that knowing how to connect each other
            var descriptorLogicalNameFromProperties =
                doc.Root.Descendants("PROPERTIES")
                    .Descendants("PROPERTY")
                    .Where(node => node.Attribute("name").Value.Equals("DescriptorLogicalName"))
                    .Select(node => node.Attribute("value").Value)
                    .FirstOrDefault();
            // Only the four facescan kinds below return a record. Any other DescriptorLogicalName,
            // or none, returns null, and the caller then tries the volume check on the same file.
            if (descriptorLogicalNameFromProperties != null)
            {
                var descendants = doc.Root.Descendants("PROPERTIES").Descendants("PROPERTY").Select(node => node);
                string name;
                switch (descriptorLogicalNameFromProperties)
                {
                    case "FS.Scan":
                    {
                        var message = "FS.Scan detected.";
                        if (!InMigrationMode)
                        {
                            _logger.Info(message);
                        }

                        result.AppendInfo(message);

                        // FS.Scan hangs directly below the root guid. Name and CreationTimeStamp
                        // come from the properties of those names, and the guid from desc.xml,
                        // which is kept even when already in use.
                        var scanDto = new MediaBaseDto
                        {
                            Guid = Guid.NewGuid(),
                            Parent = rootGuid
                        };

                        foreach (var element in descendants)
                        {
                            name = element.Attribute("name").Value;
                            switch (name)
                            {
                                case "Name":
                                    scanDto.Name = element.Attribute("value").Value;
                                    break;
                                case  "CreationTimeStamp":
                                    if (DateTime.TryParse(element.Attribute("value").Value, out var creationTimeStamp))
                                    {
                                        scanDto.CreationTimeStamp = creationTimeStamp;
                                    }

                                    break;
                            }
                        }

                        scanDto.Descriptor =
                            this._mediaBaseDescriptorDtos.FirstOrDefault(x => x.LogicalName.Equals("FS.Scan"));
                        scanDto.FilePath = string.Empty;

                        SetXgMediaGuidFromXml(fi.Directory, scanDto, keepXgGuid: true); // Polyclinic 2.0.2 does not write xg1 files for facescan anymore

                        return scanDto;
                    }

                    // FS.Reco is stored with the FS.Surface descriptor, so its desc.xml search
                    // looks for a PMName containing FS.Reco. Its Parent comes from the Parent
                    // property.
                    case "FS.Reco":
                    {
                        var message = "FS.Reco detected.";
                        if (!InMigrationMode)
                        {
                            _logger.Info(message);
                        }

                        result.AppendInfo(message);

                        var recoDto = new MediaBaseDto
                        {
                            Guid = Guid.NewGuid()
                        };

                        foreach (var element in descendants)
                        {
                            name = element.Attribute("name").Value;
                            switch (name)
                            {
                                case "Name":
                                    recoDto.Name = element.Attribute("value").Value;
                                    break;
                                case "CreationTimeStamp":
                                    if (!DateTime.TryParse(element.Attribute("value").Value, out var creationTimeStamp))
                                    {
                                        break;
                                    }

                                    recoDto.CreationTimeStamp = creationTimeStamp;
                                    break;
                                case "Parent":
                                    if (Guid.TryParse(element.Attribute("value").Value, out var parentGuid))
                                    {
                                        recoDto.Parent = parentGuid;
                                    }

                                    break;
                            }
                        }

                        recoDto.Descriptor = this._mediaBaseDescriptorDtos.FirstOrDefault(x => x.LogicalName.Equals("FS.Surface"));
                        recoDto.FilePath = string.Empty;
                        recoDto.FileType = string.Empty;

                        SetXgMediaGuidFromXml(fi.Directory, recoDto, keepXgGuid: true);

                        message =
                            $"FS.Reco Guid: {recoDto.Guid} - Name: {recoDto.Name} added. Parent: {recoDto.Parent}";
                        if (!InMigrationMode)
                        {
                            _logger.Info(message);
                        }

                        result.AppendInfo(message);

                        return recoDto;
                    }

                    // FS.Surface is stored with the FS.Mesh descriptor, so its desc.xml match
                    // looks for Mesh in PMName. Its FilePath points to the blob found by
                    // LocateFaceScanBlobs, or is empty if none is found.
                    case "FS.Surface":
                    {
                        var message = "FS.Surface detected.";
                        if (!InMigrationMode)
                        {
                            _logger.Info(message);
                        }

                        result.AppendInfo(message);

                        var surfaceDto = new MediaBaseDto
                        {
                            Guid = Guid.NewGuid()
                        };
                        foreach (var element in descendants)
                        {
                            name = element.Attribute("name").Value;
                            switch (name)
                            {
                                case "Name":
                                    surfaceDto.Name = element.Attribute("value").Value;
                                    break;
                                case "CreationTimeStamp":
                                    if (!DateTime.TryParse(element.Attribute("value").Value, out var creationTimeStamp))
                                    {
                                        break;
                                    }

                                    surfaceDto.CreationTimeStamp = creationTimeStamp;
                                    break;
                                case "Parent":
                                    if (Guid.TryParse(element.Attribute("value").Value, out var parentGuid))
                                    {
                                        surfaceDto.Parent = parentGuid;
                                    }

                                    break;
                            }
                        }

                        surfaceDto.Descriptor = _mediaBaseDescriptorDtos.FirstOrDefault(x => x.LogicalName.Equals("FS.Mesh"));
                        SetXgMediaGuidFromXml(fi.Directory, surfaceDto, keepXgGuid: true); // Polyclinic 2.0.2 does not write xg1 files for facescan anymore
                        surfaceDto.FilePath = LocateFaceScanBlobs(fi.Directory);
                        surfaceDto.FileType = "OBJ.Mesh";

                        message = $"FS.Surface Guid: {surfaceDto.Guid} - Name: {surfaceDto.Name} added. Parent: {surfaceDto.Parent}";
                        if (!InMigrationMode)
                        {
                            _logger.Info(message);
                        }

                        result.AppendInfo(message);

                        return surfaceDto;
                    }

                    // Texture sequences follow the surface pattern. They use their own descriptor,
                    // a blob path from LocateFaceScanBlobs, and file type XG.Texture.
                    case "FS.TextureSequence":
                    {
                        var message = "FS.TextureSequence detected.";
                        if (!InMigrationMode)
                        {
                            _logger.Info(message);
                        }

                        result.AppendInfo(message);

                        var textureSequenceDto = new MediaBaseDto
                        {
                            Guid = Guid.NewGuid()
                        };
                        foreach (var element in descendants)
                        {
                            name = element.Attribute("name").Value;
                            switch (name)
                            {
                                case "Name":
                                    textureSequenceDto.Name = element.Attribute("value").Value;
                                    break;
                                case "CreationTimeStamp":
                                    if (!DateTime.TryParse(element.Attribute("value").Value, out var creationTimeStamp))
                                    {
                                        break;
                                    }

                                    textureSequenceDto.CreationTimeStamp = creationTimeStamp;
                                    break;
                                case "Parent":
                                    if (Guid.TryParse(element.Attribute("value").Value, out var parentGuid))
                                    {
                                        textureSequenceDto.Parent = parentGuid;
                                    }

                                    break;
                            }
                        }

                        textureSequenceDto.Descriptor = _mediaBaseDescriptorDtos.FirstOrDefault(x => x.LogicalName.Equals("FS.TextureSequence"));
                        SetXgMediaGuidFromXml(fi.Directory, textureSequenceDto, keepXgGuid: true); // Polyclinic 2.0.2 does not write xg1 files for facescan anymore
                        textureSequenceDto.FilePath = LocateFaceScanBlobs(fi.Directory);
                        textureSequenceDto.FileType = "XG.Texture";

                        message = $"FS.TextureSequence Guid: {textureSequenceDto.Guid} - Name: {textureSequenceDto.Name} added. Parent: {textureSequenceDto.Parent}";
                        if (!InMigrationMode)
                        {
                            _logger.Info(message);
                        }

                        result.AppendInfo(message);

                        return textureSequenceDto;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Determines whether [contains raw scan] [the specified root].
        /// </summary>
        /// <param name="root">The root.</param>
        /// <returns><c>true</c> if [contains raw scan] [the specified root]; otherwise, <c>false</c>.</returns>
        private bool Contains2DRawComposite(DirectoryInfo root)
        {
            FileInfo[] fileInfos = null;
            try
            {
                // Denied access is logged and leaves fileInfos null, so the method returns false
                // without searching subfolders. A missing folder also gives false.
                fileInfos = root.GetFiles(PROPERTIES_XML_FILENAME);
            }
            catch (UnauthorizedAccessException e)
            {
                _logger.Error(e.Message);
            }
            catch (DirectoryNotFoundException)
            {
                return false;
            }

            if (fileInfos != null)
            {
                if (Contains2DRawComposite(fileInfos))
                {
                    return true;
                }

                // Depth-first search that stops at the first folder with a match. The method group
                // resolves to the DirectoryInfo overload.
                return root.GetDirectories().Any(Contains2DRawComposite);
            }

            return false;
        }

        /// <summary>
        /// Determines whether [contains raw scan] [the specified properties information].
        /// </summary>
        /// <param name="files">The files.</param>
        /// <returns><c>true</c> if [contains raw scan] [the specified properties information]; otherwise, <c>false</c>.</returns>
        private bool Contains2DRawComposite(IEnumerable<FileInfo> files)
        {
            foreach (var fileInfo in files)
            {
                var xDocument = XDocument.Load(fileInfo.FullName);
                if (xDocument.Root != null)
                {
                    // Compares the first NGTypeID of each file with one fixed type id, and returns
                    // true as soon as any file matches.
                    var tid = xDocument.Root.Descendants("PROPERTIES").Descendants("PROPERTY").Where(node => node.Attribute("name").Value.Equals("NGTypeID")).Select(node => node.Attribute("value").Value).FirstOrDefault();
                    if (tid == "{99513B1B-565A-45D4-9F9A-BCD2A6E2DB58}")
                    {
                        //RAW contains media take type id -> it contains raw-rev-images for 2D from Orthophos
                        return true;
                    }
                }
            }

            return false;
        }

        private string LocateFaceScanBlobs(DirectoryInfo root)
        {
            // Returns the path, relative to the data root, of the first blob file it can resolve,
            // or an empty string.
            FileInfo[] filesDesc = null;
            try
            {
                filesDesc = root.GetFiles(DESCRIPTION_XML_FILENAME);
            }
            catch (UnauthorizedAccessException e)
            {
                _logger.Error(e.Message);
            }
            catch (DirectoryNotFoundException e)
            {
                _logger.Error(e.Message);
            }

            if (filesDesc != null)
            {
                foreach (var fileInfo in filesDesc)
                {
                    var xDocument = XDocument.Load(fileInfo.FullName);
                    if (xDocument.Root != null)
                    {
                        // Only COMPONENT elements directly below the root are read, and only the
                        // first path is followed. More than one path is logged as an error.
                        var componentPaths = xDocument.Root.Elements("COMPONENT").Attributes("path").Select(el => el.Value).ToList();
                        if (componentPaths.Any())
                        {
                            if (componentPaths.Count() > 1)
                            {
                                _logger.Error($"More than 1 component-path found. File: {fileInfo.FullName}");
                            }

                            // A trailing backslash is dropped so the value can be compared with a
                            // subfolder name, e.g. comp\ becomes comp. The comparison is ordinal
                            // and case-sensitive.
                            var path = componentPaths.First().EndsWith("\\") ? componentPaths.First().Remove(componentPaths.First().Length - 1) : componentPaths.First();
                            var blobDir = root.GetDirectories().FirstOrDefault(x => x.Name.Equals(path));
                            if (blobDir == null)
                            {
                                _logger.Error($"Component subdirectory not found: {path}");
                                continue;
                            }

                            var filesDescInCompDir = blobDir.GetFiles(DESCRIPTION_XML_FILENAME);
                            foreach (var blobDescriptionFile in filesDescInCompDir)
                            {
                                var xDocumentBlobs = XDocument.Load(blobDescriptionFile.FullName);
                                if (xDocumentBlobs.Root != null)
                                {
                                    // Takes the FILENAME of the first BLOB inside BLOBs in the
                                    // component folder's desc.xml.
                                    var filename = xDocumentBlobs.Root.Elements("BLOBs").Elements("BLOB").Attributes("FILENAME").Select(el => el.Value).FirstOrDefault();
                                    if (filename is object)
                                    {
                                        if (blobDescriptionFile.DirectoryName != null)
                                        {
                                            // The data-root prefix is cut off by length. With data
                                            // root D:\PDATA and folder D:\PDATA\1\comp, the
                                            // remainder \1\comp loses its leading backslash, and
                                            // blob f.obj gives 1\comp\f.obj.
                                            var dbFilePath = blobDescriptionFile.DirectoryName.Substring(_pdataPath.Length);
                                            if (dbFilePath.StartsWith("\\"))
                                            {
                                                dbFilePath = dbFilePath.TrimStart(new char[] { '\\' });
                                            }

                                            return dbFilePath + "\\" + filename;
                                        }

                                        _logger.Error($"Could not create relative path. No directory name found: {blobDescriptionFile.FullName}");
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the findings.
        /// </summary>
        /// <param name="mediaBaseDto">The media base dto.</param>
        /// <returns></returns>
        private IList<FindingDto> GetFindings(MediaBaseDto mediaBaseDto)
        {
            // Findings are linked to media by the numeric Key, not the guid, so guid changes
            // during the migration leave these links intact.
            var findingsQuery = new AndQueryList().AddQueryEntry("AssociatedMediaId", mediaBaseDto.Key, QueryOperator.Equal);


            return _sidexisRepository.Search<FindingDto>(findingsQuery);
        }

        /// <summary>
        /// Gets the absolute media folder path.
        /// </summary>
        /// <param name="mediaBaseDto">The media base dto.</param>
        /// <returns>
        /// Empty string if no file path is known, else absolute path.
        /// </returns>
        private string GetAbsoluteMediaFolderPath(MediaBaseDto mediaBaseDto)
        {
            // Get the file path
            string pData;
            // Makes sure there is a separator between root and relative path: D:\PDATA and
            // D:\PDATA\ both combine with A\B.TIF into D:\PDATA\A\B.TIF.
            if (!_pdataPath.EndsWith("\\"))
            {
                pData = _pdataPath + "\\";
            }
            else
            {
                pData = _pdataPath;
            }

            var resultOwScan = GetMediaBaseFilePath(mediaBaseDto);
            // An empty relative path, including one from a failed GetFilePath call, yields an
            // empty string instead of the bare root.
            if (resultOwScan.IsNotNullOrEmpty())
            {
                return pData + resultOwScan;
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the media base file path.
        /// </summary>
        /// <param name="mediaBase">The media base.</param>
        /// <returns></returns>
        private string GetMediaBaseFilePath(MediaBaseDto mediaBase)
        {
            // Any exception from GetFilePath is logged and turned into an empty string, which
            // callers treat as "no path known".
            try
            {
                return mediaBase.GetFilePath();
            }
            catch (Exception e)
            {
                _logger.Error($"Could not get filepath of mediabase id: {mediaBase.Key} - Exception: {e}");
            }


            return string.Empty;
        }

        /// <summary>
        /// Gets all media for patient.
        /// </summary>
        /// <param name="patientId">The patient identifier.</param>
        /// <returns></returns>
        private IList<MediaBaseDto> GetAllMediaForPatient(int patientId)
        {
            // Includes every record of the patient, whatever tree it belongs to, so GetMediaTree
            // can pick children from it.
            var queryMb = new AndQueryList().AddQueryEntry("PatientKey", patientId);

            return _sidexisRepository.Search<MediaBaseDto>(queryMb);
        }

        /// <summary>
        /// Gets the media tree.
        /// </summary>
        /// <param name="scanDto">The scan dto.</param>
        /// <param name="existingDtos">The existing dtos.</param>
        /// <returns></returns>
        private IList<MediaBaseDto> GetMediaTree(MediaBaseDto scanDto, IList<MediaBaseDto> existingDtos)
        {
            IList<MediaBaseDto> result = new List<MediaBaseDto>();

            IList<MediaBaseDto> firstChildren;

            // A node named Scan is left out, and the tree starts with its children; any other node
            // starts the tree itself. Two further levels follow, so for root R, child C and
            // grandchild G, a Scan root gives C, G and G's children, and any other root gives R, C
            // and G.
            if (scanDto.Descriptor.LogicalName.Equals("Scan"))
            {
                firstChildren = GetChildren(scanDto, existingDtos);
            }
            else
            {
                firstChildren = new List<MediaBaseDto>();
                firstChildren.Add(scanDto);
            }

            result.AddRange(firstChildren);

            var secondChildren = new List<MediaBaseDto>();

            foreach (var firstChild in firstChildren)
            {
                secondChildren.AddRange(GetChildren(firstChild, existingDtos));
            }

            result.AddRange(secondChildren);

            foreach (var secondChild in secondChildren)
            {
                result.AddRange(GetChildren(secondChild, existingDtos));
            }

            return result;
        }

        /// <summary>
        /// Get all children with specified parent guid from specified list.
        /// </summary>
        /// <param name="parentMediaBaseDto">The parent media base dto.</param>
        /// <param name="existingDtos">The existing dtos.</param>
        /// <returns>List containing all matching media base objects. Might not contain direct or undirect children of parent. User is required to check relatinos.</returns>
        private IList<MediaBaseDto> GetChildren(MediaBaseDto parentMediaBaseDto, IList<MediaBaseDto> existingDtos)
        {
            // Scans the whole pool for each parent. The order of the result follows the order of
            // the pool.
            return existingDtos.Where(mediaBaseDto => mediaBaseDto.Parent.Equals(parentMediaBaseDto.Guid)).ToList();
        }

        /// <summary>
        /// Determines whether [is media guid in use] [the specified guid2test].
        /// </summary>
        /// <param name="guid2test">The guid2test.</param>
        /// <returns><c>true</c> if [is media guid in use] [the specified guid2test]; otherwise, <c>false</c>.</returns>
        private bool IsMediaGuidInUse(Guid guid2test)
        {
            var queryGuid = new AndQueryList().AddQueryEntry("Guid", guid2test);

            // Checks every media record, whatever its patient or tree.
            var existing = _sidexisRepository.Search<MediaBaseDto>(queryGuid);
            return existing.Any();
        }

        /// <summary>
        /// Gets the directory without extension.
        /// </summary>
        /// <param name="filepath">The filepath.</param>
        /// <returns>String of path without extension</returns>
        private string GetDirectoryWithoutExtension(string filepath)
        {
            if (filepath.IsNullOrEmpty())
            {
                return string.Empty;
            }

            // Works for absolute and relative paths. A bare file name without a folder, or a path
            // ending in a separator, yields an empty string.
            var tmpDir = Path.GetDirectoryName(filepath);
            var tmpFileWitoutExtension = Path.GetFileNameWithoutExtension(filepath);
            return tmpDir.IsNotNullOrEmpty() && tmpFileWitoutExtension.IsNotNullOrEmpty() ? Path.Combine(tmpDir, tmpFileWitoutExtension) : string.Empty;
        }

        /// <summary>
        /// Checks the existence of a 3D series this is broken in 2.0.2.0
        /// </summary>
        /// <param name="ngCompositeId">The ng composite identifier.</param>
        /// <param name="rootPath">The root path.</param>
        /// <returns></returns>
        private bool CheckIfCompositeIdIsVolume(string ngCompositeId, string rootPath)
        {
            var dirToScan = new DirectoryInfo(rootPath);

            try
            {
                var fileInfos = dirToScan.GetFiles(PROPERTIES_XML_FILENAME, SearchOption.AllDirectories);

                if (!fileInfos.Any())
                {
                    return false;
                }

                foreach (var fileInfo in fileInfos)
                {
                    var xDocument = XDocument.Load(fileInfo.FullName);

                    if (xDocument.Root != null)
                    {
                        if (xDocument.Root.Descendants("PROPERTIES").Descendants("PROPERTY").Where(node => node.Attribute("name").Value.Equals("NGComponentID") && node.Attribute("value").Value == ngCompositeId).Select(node => node.Attribute("value").Value).FirstOrDefault().IsNotNullOrEmpty())
                        {
                            var ngTypeIdToCheckForVolume = xDocument.Root.Descendants("PROPERTIES").Descendants("PROPERTY").Where(node => node.Attribute("name").Value.Equals("NGTypeID")).Select(node => node.Attribute("value").Value).FirstOrDefault();

                            if (ngTypeIdToCheckForVolume == "{C45CDEF0-48FE-4516-89A7-000000000012}" || ngTypeIdToCheckForVolume == "{C45CDEF0-48FE-4516-89A7-000000000002}")
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException e)
            {
                _logger.Error(e.Message);
            }
            catch (DirectoryNotFoundException e)
            {
                _logger.Error(e.Message);
            }

            return false;
        }

        /// <summary>
        /// Gets the NG component identifier.
        /// </summary>
        /// <param name="macroblock">The macroblock.</param>
        /// <returns>NGComponentId</returns>
        private string GetNgComponentId(string macroblock)
        {
            if (macroblock.IsNullOrEmpty())
            {
                return string.Empty;
            }

            var componentId = string.Empty;

            // find my ngComponentId
            var indexComponentId = macroblock.IndexOf("NGComponentID\" value=\"", StringComparison.Ordinal);
            if (indexComponentId < 0)
            {
                return componentId;
            }

            var indexStartNgFrom = macroblock.IndexOf("{", indexComponentId, StringComparison.Ordinal);
            var indexToEnd = macroblock.IndexOf("}", indexComponentId, StringComparison.Ordinal);
            componentId = macroblock.Substring(indexStartNgFrom, indexToEnd - indexStartNgFrom + 1);
            return componentId;
        }

        /// <summary>
        /// Gets the descriptor property from macro block.
        /// </summary>
        /// <param name="macroblock">The macroblock.</param>
        /// <returns>returns String.Empty if no valid PM properties found. Otherwise the Descriptor-logicalname</returns>
        private string GetDescriptorPropertyFromMacroBlock(string macroblock)
        {
            if (macroblock == string.Empty)
            {
                return string.Empty;
            }

            // The PROPERTIES section is cut from the first opening tag to the first closing tag.
            // Adding 13, the length of </PROPERTIES>, keeps the closing tag in the cut.
            var indexPropertiesBegin = macroblock.IndexOf("<PROPERTIES>", StringComparison.Ordinal);
            if (indexPropertiesBegin < 0)
            {
                return string.Empty;
            }

            var indexPropertiesEnd = macroblock.IndexOf("</PROPERTIES>", StringComparison.Ordinal);
            var properties = macroblock.Substring(indexPropertiesBegin, indexPropertiesEnd - indexPropertiesBegin + 13);
            if (properties.IsNullOrEmpty())
            {
                return string.Empty;
            }

            // The section holds escaped markup and an embedded XML declaration, so it is decoded
            // and stripped before parsing.
            var propertiesToParse = GetContainedXML(CleanupProperties(properties));
            if (propertiesToParse == string.Empty)
            {
                return string.Empty;
            }

            // Any parse or attribute error yields an empty string, which DetectXvSpecialType
            // treats as an old dataset.
            try
            {
                var elem = XDocument.Parse(propertiesToParse).Element("PROPERTIES");
                if (elem != null)
                {
                    // Returns the value of the first descendant whose name attribute is
                    // DescriptorLogicalName.
                    foreach (var el in elem.Descendants())
                    {
                        if (el.Attribute("name").Value == "DescriptorLogicalName")
                        {
                            return el.Attribute("value").Value;
                        }
                    }
                }
            }
            catch
            {
                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// Macroblock contains the properties of Sidexis
        /// </summary>
        /// <param name="macroblock">The macroblock.</param>
        /// <returns><c>true</c> if [macro block contains properties] [the specified macroblock]; otherwise, <c>false</c>.</returns>
        private bool MacroBlockContainsProperties(string macroblock)
        {
            if (macroblock == string.Empty)
            {
                return false;
            }

            // True when an opening PROPERTIES tag is present and the cut section is non-empty. It
            // uses the same cut as GetDescriptorPropertyFromMacroBlock.
            var indexPropertiesBegin = macroblock.IndexOf("<PROPERTIES>", StringComparison.Ordinal);
            if (indexPropertiesBegin < 0)
            {
                return false;
            }

            var indexPropertiesEnd = macroblock.IndexOf("</PROPERTIES>", StringComparison.Ordinal);
            var properties = macroblock.Substring(indexPropertiesBegin, indexPropertiesEnd - indexPropertiesBegin + 13);
            if (properties.IsNullOrEmpty())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Cleanups the properties.
        /// </summary>
        /// <param name="properties">The properties.</param>
        /// <returns>cleaned up string</returns>
        private string CleanupProperties(string properties)
        {
            // Only &gt;, &lt; and &quot; are decoded; &amp; and other entities stay as they are.
            return properties.Replace("&gt;", ">").Replace("&lt;", "<").Replace("&quot;", "\u0022");
        }

        /// <summary>
        /// Gets the contained xml.
        /// </summary>
        /// <param name="xmlString">The XML string.</param>
        /// <returns>clean XML String</returns>
        private string GetContainedXML(string xmlString)
        {
            // Both markers are required. Without either one, the caller gets an empty string and
            // reports no descriptor.
            var indexOfXmlStart = xmlString.IndexOf("<?xml", StringComparison.Ordinal);
            var indexOfXmlEndEmptyNode = xmlString.IndexOf(">\"/", StringComparison.Ordinal);
            if (indexOfXmlStart < 0 || indexOfXmlEndEmptyNode < 0)
            {
                return string.Empty;
            }

            // Removes everything from the start of the embedded declaration through the
            // three-character marker and the one character after it, hence the + 4.
            var result = xmlString.Remove(indexOfXmlStart, indexOfXmlEndEmptyNode - indexOfXmlStart + 4);
            if (result.Contains("value=\"<"))
            {
                // Be careful with this hack. Produced xml must not contain &lt; &gt; when parsed with XDocument.Parse() 
                // because they are not escaped (from decades ago by report generator). As a result the whole string is cut into one child where the value is in the string. 
                return result.Replace("value=\"<", "value=\"\"/><");
            }

            return result;
        }

        /// <summary>
        /// Gets the macroblock.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>string containing xml-representation of PM properties within the file</returns>
        private string GetMacroBlock(string filePath)
        {
            // A missing file yields an empty string, which DetectXvSpecialType maps to 1.
            if (!File.Exists(filePath))
            {
                return string.Empty;
            }

            using (var stream = File.OpenRead(filePath))
            {
                using (var ms = MigrationTools.LoadIntoMemoryStream(stream))
                {
                    // The whole file is held in memory. GetBuffer exposes the stream's buffer, and
                    // fileSize is the length used for every offset below.
                    var fileSize = (int)ms.Length;
                    var imageData = ms.GetBuffer();

                    // the macroblock must be calculated which starts after the header
                    var tiffHeader = MigrationTools.PtrToStructure<MigrationTools.TiffHeader>(imageData, 0);
                    // The bytes of the first header field are read as text. II is the TIFF marker
                    // for little-endian byte order, the only order accepted here.
                    var byteOrder = Encoding.UTF8.GetString(BitConverter.GetBytes(tiffHeader.UwByteorder));
                    if (byteOrder == "II")
                    {
                        // The macro position is read from the last four bytes of the file.
                        var macroPosition = MigrationTools.PtrToStructure<MigrationTools.MacroPosition>(imageData, fileSize - 4);
                        if (macroPosition.MacroPos < fileSize)
                        {
                            var macroHead = MigrationTools.PtrToStructure<MigrationTools.MacroHead>(imageData, (int)(fileSize - macroPosition.MacroPos));
                            // Only a head whose version reads SMF100 is accepted. Any other value
                            // gives an empty string.
                            if (macroHead.SzVersion == "SMF100")
                            {
                                var macroItems = new List<MigrationTools.MacroItem>((int)macroHead.CuwMakros);
                                var nextItemPositionInMemory = (int)(fileSize - macroPosition.MacroPos + 28);
                                for (var i = 0; i < macroHead.CuwMakros; i++)
                                {
                                    macroItems.Add(MigrationTools.PtrToStructure<MigrationTools.MacroItem>(imageData, nextItemPositionInMemory));
                                    nextItemPositionInMemory += 42;
                                }

                                // The returned text is the buffer from MacroPos to the end of the
                                // file, decoded with Encoding.Default.
                                var localFileDataRecorded = new byte[fileSize - macroPosition.MacroPos];
                                System.Buffer.BlockCopy(imageData, (int)macroPosition.MacroPos, localFileDataRecorded, 0, (int)(fileSize - macroPosition.MacroPos));
                                return Encoding.Default.GetString(localFileDataRecorded);
                            }
                        }
                    }
                }
            }

            return string.Empty;
        }

        private string GetVolumeRootPath(MediaBaseDto mediaBaseDto, int parentKey)
        {
            // Get absolute FilePath of MediaTake
            var filePathMediaTake = mediaBaseDto.GetFilePath();
            if (filePathMediaTake == string.Empty)
            {
                // definitve NO XG 1 dataset
                return filePathMediaTake;
            }

            // cut old dir out
            var charPos = filePathMediaTake.LastIndexOf('\\');
            var volumeRootPath = filePathMediaTake.Substring(0, charPos + 1);

            // old algorithm
            return _pdataPath + volumeRootPath + parentKey.ToString("D6");
        }

        private void RearrangeFsProjections(MediaBaseDto fsScan, Response<bool> result)
        {
            if (fsScan == null)
            {
                return;
            }

            if (result == null)
            {
                result = new Response<bool>{Succeeded = true, Result = true};
            }

            // The FS.Surface is looked for among the FS.Scan's direct children. Without one,
            // nothing is moved and a warning is added.
            var queryFacescanScanNode = new AndQueryList().AddQueryEntry("Parent", fsScan.Guid);

            var firstSubLevelOfFsScan = _sidexisRepository.Search<MediaBaseDto>(queryFacescanScanNode);
            if (firstSubLevelOfFsScan.Count > 0)
            {
                var fsSurface =
                    firstSubLevelOfFsScan.Where(x => x.Descriptor.LogicalName.Equals("FS.Surface")).FirstOrDefault();

                if (fsSurface == null)
                {
                    if (!InMigrationMode)
                    {
                        _logger.Warn("No surface found. Could not rearrange facescan projections.");
                    }

                    result.AppendWarning("No surface found. Could not rearrange facescan projections.");
                    return;
                }

                // FS.Projection records are gathered from the whole tree whose RootNode equals the
                // FS.Scan's parent. Each one is saved with the surface as its new parent.
                var queryRoot = new AndQueryList().AddQueryEntry("RootNode", fsScan.Parent);

                var fsProjections =
                    _sidexisRepository.Search<MediaBaseDto>(queryRoot)
                        .Where(x => x.Descriptor.LogicalName.Equals("FS.Projection"))
                        .ToList();
                if (fsProjections.Count > 0)
                {
                    var message = "Rearranging facescan projections...";
                    if (!InMigrationMode)
                    {
                        _logger.Info(message);
                    }

                    result.AppendInfo(message);

                    foreach (var fsProjection in fsProjections)
                    {
                        fsProjection.Parent = fsSurface.Guid;
                        _sidexisRepository.Save(fsProjection);
                        message = $"Patient: {fsSurface.PatientKey} - attached fs-projection {fsProjection.Key} to surface {fsSurface.Key}.";
                        if (!InMigrationMode)
                        {
                            _logger.Info(message);
                        }

                        result.AppendInfo(message);
                    }

                    message = "Rearranging of facescan projections done.";
                    if (!InMigrationMode)
                    {
                        _logger.Info(message);
                    }

                    result.AppendInfo(message);
                }
            }
        }

        private void Rearrange3DProjections(MediaBaseDto volume, Response<bool> result)
        {
            if (volume == null)
            {
                return;
            }

            if (result == null)
            {
                result = new Response<bool>{Succeeded = true, Result = true};
            }

            // Works on the volume's siblings: among records sharing its Parent, the first
            // XRay3D.Volume becomes the new parent of every Image-category sibling.
            var queryVolumeNode = new AndQueryList().AddQueryEntry("Parent", volume.Parent);

            var firstSubLevelOfFsScan = _sidexisRepository.Search<MediaBaseDto>(queryVolumeNode);
            if (firstSubLevelOfFsScan.Count > 0)
            {
                var volumeNode = firstSubLevelOfFsScan.Where(x => x.Descriptor.LogicalName.Equals("XRay3D.Volume")).FirstOrDefault();

                if (volumeNode == null)
                {
                    if (!InMigrationMode)
                    {
                        _logger.Warn("No volume found. Could not rearrange volume projections.");
                    }

                    result.AppendWarning("No volume found. Could not rearrange volume projections.");
                    return;
                }

                var projections = firstSubLevelOfFsScan.Where(x => x.Descriptor.Category == MediaCategory.Image).ToList();
                if (projections.Count > 0)
                {
                    var message = "Rearranging 3D projections...";
                    if (!InMigrationMode)
                    {
                        _logger.Info(message);
                    }

                    foreach (var fsProjection in projections)
                    {
                        fsProjection.Parent = volumeNode.Guid; 
                        _sidexisRepository.Save(fsProjection);
                        message = $"Patient: {volumeNode.PatientKey} - attached projection {fsProjection.Key} to new volume {volumeNode.Key}.";
                        if (!InMigrationMode)
                        {
                            _logger.Info(message);
                        }

                        result.AppendInfo(message);
                    }

                    message = "Rearranging of 3D projections done.";
                    if (!InMigrationMode)
                    {
                        _logger.Info(message);
                    }

                    result.AppendInfo(message);
                }
            }
        }

        private IList<int> GetVolumeSeriesIds(MediaBaseDto xgRootMediaBaseDto)
        {
            var pathOfXgScanNode = GetDirectoryWithoutExtension(GetAbsoluteMediaFolderPath(xgRootMediaBaseDto));
            if (pathOfXgScanNode.IsNullOrEmpty())
            {
                return new List<int>();
            }

            var pathDir = new DirectoryInfo(pathOfXgScanNode);
            return FindSeriesId(pathDir);
        }

        private List<int> FindSeriesId(DirectoryInfo root)
        {
            FileInfo[] filesProperties = null;

            var seriesIds = new List<int>();

            // Denied access is logged and stops the descent at this folder. A missing folder
            // returns an empty list.
            try
            {
                filesProperties = root.GetFiles(PROPERTIES_XML_FILENAME);
            }
            catch (UnauthorizedAccessException e)
            {
                _logger.Error(e.Message);
            }
            catch (DirectoryNotFoundException)
            {
                return seriesIds;
            }

            if (filesProperties != null)
            {
                foreach (var fileInfo in filesProperties)
                {
                    // Each Properties.xml adds at most one id, and ids from subfolders are
                    // appended. The list is sorted at every level, so the caller receives all ids
                    // in ascending order, duplicates included.
                    var foundDtoProperties = ExtractVolumeSeriesId(fileInfo);
                    if (foundDtoProperties != null)
                    {
                        seriesIds.Add(foundDtoProperties.Value);
                    }
                }
                
                foreach (var directory in root.GetDirectories())
                {
                    seriesIds.AddRange(FindSeriesId(directory));
                }
            }

            seriesIds.Sort();

            return seriesIds;
        }

        private List<int> FindSeriesIdByPmName(DirectoryInfo root)
        {
            FileInfo[] filesProperties = null;

            var seriesIds = new List<int>();

            try
            {
                // Same walk as FindSeriesId, but over desc.xml files and their PMName attribute.
                filesProperties = root.GetFiles(DESCRIPTION_XML_FILENAME);
            }
            catch (UnauthorizedAccessException e)
            {
                _logger.Error(e.Message);
            }
            catch (DirectoryNotFoundException)
            {
                return seriesIds;
            }

            if (filesProperties != null)
            {
                foreach (var fileInfo in filesProperties)
                {
                    var foundDtoProperties = ExtractVolumeSeriesIdByPmName(fileInfo);
                    if (foundDtoProperties != null)
                    {
                        seriesIds.Add(foundDtoProperties.Value);
                    }
                }

                foreach (var directory in root.GetDirectories())
                {
                    seriesIds.AddRange(FindSeriesIdByPmName(directory));
                }
            }

            seriesIds.Sort();

            return seriesIds;
        }

        private int? ExtractVolumeSeriesId(FileInfo fileInfo)
        {
            var doc = XDocument.Load(fileInfo.FullName);
            if (doc.Root == null)
            {
                return null;
            }

            try
            {
                var typeId = doc.Root.Descendants("PROPERTIES")
                    .Descendants("PROPERTY")
                    .Where(node => node.Attribute("name").Value.Equals("NGTypeID"))
                    .Select(node => node.Attribute("value").Value)
                    .FirstOrDefault();

                // Only files whose NGTypeID is one of two fixed type ids count. Their NGSeriesID
                // must parse as a non-negative integer, such as 0 or 2; otherwise the result is
                // null.
                if (typeId == "{C45CDEF0-48FE-4516-89A7-000000000012}" || typeId == "{C45CDEF0-48FE-4516-89A7-000000000002}")
                {
                    var seridsId = doc.Root.Descendants("PROPERTIES")
                        .Descendants("PROPERTY")
                        .Where(node => node.Attribute("name").Value.Equals("NGSeriesID"))
                        .Select(node => node.Attribute("value").Value)
                        .FirstOrDefault();

                    if (seridsId != null && int.TryParse(seridsId, out var id) && id >= 0)
                    {
                        return id;
                    }
                }
            }
            catch (Exception e)
            {
                // A PROPERTY without a name or value attribute throws inside the query. That is
                // logged and treated as no id.
                _logger.Error($"ExtractSeriesId: Could not access attributes. Exception: {e.Message}");
                return null;
            }

            return null;
        }

        // supports the structure of PM 1 and it's prereleases
        private int? ExtractVolumeSeriesIdByPmName(FileInfo fileInfo)
        {
            var doc = XDocument.Load(fileInfo.FullName);
            if (doc.Root == null)
            {
                return null;
            }

            try
            {
                if (!doc.Elements("FOLDERDESC").Attributes("PMName").Select(el => el.Value).Any())
                {
                    return null;
                }

                var pmName = doc.Elements("FOLDERDESC").Select(node => node.Attribute("PMName").Value).FirstOrDefault();
                // PMName must contain Volume_ and have exactly three characters after its first
                // seven: Volume_004 gives 4, while Volume_12 gives null.
                if (pmName is object && pmName.Contains("Volume_"))
                {
                    var numberUnprocessed = pmName.Substring(7);
                    if (numberUnprocessed.Length != 3)
                    {
                        return null;
                    }

                    if (int.TryParse(numberUnprocessed, out var value))
                    {
                        return value;
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error($"ExtractSeriesIdByPmName: Could not access attributes. Exception: {e.Message}");
                return null;
            }

            return null;
        }

        private bool IsMediaKnown(MediaBaseDto media2test)
        {
            // A record counts as known when guid and patient match. For volumes the file type must
            // match too, so XG.Volume and XG.Volume.2 with the same guid count as different media.
            var queryVolDto = new AndQueryList().AddQueryEntry("Guid", media2test.Guid).AddQueryEntry("PatientKey", media2test.PatientKey);

            if (media2test.Descriptor.Category == MediaCategory.Volume)
            {
                queryVolDto.AddQueryEntry("FileType", media2test.FileType); // unique to volumes ("XG.Volume" or "XG.Volume.x")
            }

            return _sidexisRepository.Search<MediaBaseDto>(queryVolDto).Any();
        }

        private bool HasFoundMediaDifferentRootNode(MediaBaseDto media2test, MediaBaseDto rootNodeOfMedia2test)
        {
            var queryXG = new AndQueryList().AddQueryEntry("Guid", media2test.Guid).AddQueryEntry("PatientKey", media2test.PatientKey);

            if (media2test.Descriptor.Category == MediaCategory.Volume)
            {
                queryXG.AddQueryEntry("FileType", media2test.FileType); // unique to volumes ("XG.Volume" or "XG.Volume.x")
            }

            // Do not mind PM1 relationship to Guid of other media objects here.
            // XG Scan guid did not change and does not require attention.
            // Hidden Media is not checked to be a direct children of xg root node scan -> checked later
            // Projections guids to have been changed if we got this far. Checks if projection is known is done afterwards.
            // So the only other require change is that hidden media points to a scan node that exists.
            // Hidden Media is checked here, if its already known and associated with a different scan guid -> change PM1 relationship to use a new guid that is known.
            var xgScans = _sidexisRepository.Search<MediaBaseDto>(queryXG);
            // Returns false only when exactly one record matches and its RootNode is the given
            // root's guid. No match, several matches or a different root all return true.
            if (xgScans.Count == 1)
            {
                var queriedScanGuid = xgScans.First();
                if (queriedScanGuid is object)
                {
                    if (queriedScanGuid.RootNode == rootNodeOfMedia2test.Guid)
                    {
                        // If media is associated to another root node -> create a new guid for this media (do not just copy the files because probably they are already present at site) 
                        return false;
                    }

                    return true;
                }
            }

            return true;
        }

        #endregion
    }
}
