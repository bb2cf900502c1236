/*
 * Moves the files of an outsourced media tree from an external directory back into chunk storage,
 * then migrates the tree and sends a notification. The split between the two outsourcing types
 * drives everything else. It decides where the default directory comes from: the volume string
 * itself, or an ini option read through a COM object. It also decides whether a dated subfolder is
 * appended and whether a volume identification file must exist. CanRelocate performs the checks
 * without side effects, while Relocate validates again, saves every node child-first, then
 * migrates by root guid. Any node failure is logged and wrapped in OwsMediaRelocationException.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Business.MediaManagement.Contracts.Notifications;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using Evvovik.Business.MediaRelocation.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaRelocation;
using VelnoLin.Data.ChunkManagement.Contracts;
using System;
using System.IO;
using System.Text.RegularExpressions;
using NetNGOptMan;
using VelnoLin.Business.MediaManagement.Contracts.Exceptions;
using Evvovik.MediaRelocation.Resources.Properties;

namespace Evvovik.Business.MediaRelocation.Client
{
    public partial class MediaRelocatorModel : IMediaRelocatorModel
    {
        private readonly IChunkService _chunkService;
        private readonly INotificationSender _notificationSender;
        private readonly ILogger _logger;
        /// <summary>
        /// Each step creates its own progress sequence from this factory and disposes it when the
        /// step ends.
        /// </summary>
        private readonly Func<IProgressSequence> _progressSequenceFactory;
        private readonly IOutsourcedMediaMigrationDataService _mediaMigrationDataService;
        private readonly IUserInputController _userInputController;
        
        public MediaRelocatorModel(IChunkService chunkService, Func<IOutsourcedMediaMigrationDataService> mediaMigrationDataService, ILoggerService loggerService, INotificationSender notificationSender, Func<IProgressSequence> progressSequenceFactory, IUserInputController userInputController)
        {
            _userInputController = userInputController;
            // The factory is invoked once here, so one data service instance serves every call on
            // this model.
            _mediaMigrationDataService = mediaMigrationDataService();
            _chunkService = chunkService;
            _notificationSender = notificationSender;
            _progressSequenceFactory = progressSequenceFactory;
            _logger = loggerService.GetLogger(GetType());
        }

        public OutsourcingType GetOutsourcingType(TypedMediaSummary mediaBaseModel)
        {
            // A volume that is null, empty or lacks the "sdx" prefix maps to
            // SifiledbOutsourcedtable; "sdx3" maps to SirfidKonfigIni.
            return string.IsNullOrEmpty(mediaBaseModel.GetOutsourcingInfo().OutsourcingVolume) || !mediaBaseModel.GetOutsourcingInfo().OutsourcingVolume.StartsWith("sdx") ? OutsourcingType.SifiledbOutsourcedtable : OutsourcingType.SirfidKonfigIni;
        }

        public string? GetOutsourcingDirectory(IRootTreeNode<TypedMediaSummary> mediaBaseRoot)
        {
            // For the table type the volume string is itself the directory; otherwise the path
            // comes from the ImmigrationPath option.
            var relocationgDirectory = GetOutsourcingType(mediaBaseRoot.MediaSummary) == OutsourcingType.SifiledbOutsourcedtable ? mediaBaseRoot.MediaSummary.GetOutsourcingInfo().OutsourcingVolume : GetXGEmigrationPath();

            if (!CheckRelocationgDirectory(relocationgDirectory))
            {
                _logger.Error($"Media {mediaBaseRoot} relocation directory {relocationgDirectory} is not valid.");
                // Returns an empty string rather than null on an invalid directory, so callers
                // must test for empty.
                return string.Empty;
            }

            return relocationgDirectory;
        }

        public int GetOutsourcingVolumeNumber(IRootTreeNode<TypedMediaSummary> mediaBaseModel)
        {
            if (GetOutsourcingType(mediaBaseModel.MediaSummary) == OutsourcingType.SirfidKonfigIni)
            {
                // Every character except digits and dots is removed, so "sdx12" becomes "12";
                // int.Parse throws if nothing remains or a dot is left.
                var volumeNumberString = Regex.Replace(mediaBaseModel.MediaSummary.GetOutsourcingInfo().OutsourcingVolume!, "[^.0-9]", string.Empty);
                var volumeNumber = int.Parse(volumeNumberString);
                _logger.Info($"Outsourcing volume number of media {mediaBaseModel} : {volumeNumber}");
                return volumeNumber;
            }

            // The table type has no volume number, and -1 signals that.
            return -1;
        }

        public bool CanRelocate(IRootTreeNode<TypedMediaSummary> mediaBaseRoot, string relocationDirectory)
        {
            try
            {
                if (!CheckRelocationgDirectory(relocationDirectory))
                {
                    _logger.Error($"Media {mediaBaseRoot} relocation directory {relocationDirectory} is not valid.");
                    return false;
                }

                using (var progressSequence = _progressSequenceFactory())
                {
                    // The table type gets the dated SIDEXIS_DATA subfolder appended, while the
                    // other type uses relocationDirectory unchanged.
                    var outsourcingDirectory = BuildOutsourcingDirectory(mediaBaseRoot.MediaSummary, relocationDirectory);
                    progressSequence.PublishStart(Resources.RelocationProgressMessage, string.Format(Resources.CheckOutsourcingFileAccessMessage, outsourcingDirectory), 0);
                    if (!Directory.Exists(outsourcingDirectory))
                    {
                        _logger.Info($"Relocation directory {outsourcingDirectory} of media {mediaBaseRoot} does not exist.");
                        return false;
                    }

                    // The table type needs only the folder, whereas the other type also needs the
                    // volume identification file at the drive root.
                    if (GetOutsourcingType(mediaBaseRoot.MediaSummary) == OutsourcingType.SifiledbOutsourcedtable)
                    {
                        return true;
                    }

                    // For "D:\Media" with volume "sdx3", the root is "D:\" and the file checked is
                    // "D:\sdx3".
                    var rootPath = Path.GetPathRoot(relocationDirectory);
                    if (rootPath == null)
                    {
                        _logger.Info($"Root path for Volume identification file of media {mediaBaseRoot} does not exist.");
                        return false;
                    }
                    var vollFile = Path.Combine(rootPath, mediaBaseRoot.MediaSummary.GetOutsourcingInfo().OutsourcingVolume!);
                    if (!File.Exists(vollFile))
                    {
                        _logger.Info($"Volume identification file {vollFile} of media {mediaBaseRoot} does not exist.");
                        return false;
                    }

                    return true;
                }
            }
            catch (Exception)
            {
                // Any exception, including one from the progress factory or a file check, is
                // reported as false instead of propagating.
                return false;
            }
        }

        public void Relocate(IRootTreeNode<TypedMediaSummary> mediaBaseRoot, string relocationDirectory)
        {
            try
            {
                // Input stays locked through relocation, migration and notification, and the using
                // block releases it on failure too.
                using (_userInputController.LockWithProgress())
                {
                    if (!CheckRelocationgDirectory(relocationDirectory))
                        throw new Exception($"Media {mediaBaseRoot} relocation directory {relocationDirectory} is not valid.");

                    // If any node throws, Migrate and the notification are skipped.
                    RelocateMedia(mediaBaseRoot, relocationDirectory);

                    Migrate(mediaBaseRoot);

                    // A media without a patient is reported with Guid.Empty.
                    var patientGuid = mediaBaseRoot.MediaSummary.PatientGuid ?? Guid.Empty;
                    _notificationSender.Inform(new MediaInsourcedNotification(mediaBaseRoot.MediaSummary.Guid, patientGuid));

                    _logger.InfoFormat($"Complete media tree successfully relocated. Media root: '{mediaBaseRoot}'.");
                }
            }
            catch (Exception e)
            {
                _logger.ErrorFormat($"Relocation media '{mediaBaseRoot}' failed.", e);
                // An OwsMediaRelocationException already thrown by RelocateMedia is wrapped again
                // here, this time with the root's summary.
                throw new OwsMediaRelocationException(mediaBaseRoot.MediaSummary, e);
            }
        }

        /// <summary>
        /// Recursion is post-order: children are saved before their parent, and a failing child
        /// stops the parent from being saved.
        /// </summary>
        private void RelocateMedia(ITreeNode<TypedMediaSummary> mediaBaseModel, string relocationDirectory)
        {
            foreach (var child in mediaBaseModel.Children)
                RelocateMedia(child, relocationDirectory);

            // The path is computed for every node, but for nodes that are not outsourced it only
            // appears in the log messages.
            var filename = BuildRelocationFilePath(mediaBaseModel.MediaSummary, relocationDirectory);
            try
            {
                // Nodes that are not outsourced, or that have no outsourced file name, are skipped
                // and logged as relocated.
                if (mediaBaseModel.MediaSummary.IsOutsourced && !string.IsNullOrEmpty(mediaBaseModel.MediaSummary.GetOutsourcingInfo().OutsourcedFile))
                {
                    if (!File.Exists(filename))
                    {
                        _logger.Error($"File '{filename}' not found.");
                        // A missing source file aborts the whole tree, not just this node.
                        throw new FileNotFoundException(filename);
                    }

                    using (var progressSequence = _progressSequenceFactory())
                    {
                        progressSequence.PublishStart(Resources.RelocationProgressMessage, string.Format(Resources.RelocatingFileMessage, filename), 0);
                        // The stream is disposed when this block ends, after SaveChunk
                        // returns.
                        using var fileStream = File.OpenRead(filename);
                        // The content is stored under the media's MediaFilePath.
                        _chunkService.Save(mediaBaseModel.MediaSummary.GetOutsourcingInfo().MediaFilePath!, fileStream);
                    }

                    var directory = Path.GetDirectoryName(filename);
                    if (directory == null)
                    {
                        _logger.Error($"File '{filename}' not found.");
                        throw new FileNotFoundException(filename);
                    }
                    // A file "X\img001.dat" has a companion folder "X\img001"; if it exists, it is
                    // copied next to MediaFilePath under the same name.
                    var folderName = Path.Combine(directory, Path.GetFileNameWithoutExtension(filename));
                    
                    if (Directory.Exists(folderName))
                    {
                        using (var progressSequence = _progressSequenceFactory())
                        {
                            progressSequence.PublishStart(Resources.RelocationProgressMessage, string.Format(Resources.RelocatingDirectoryMessage, folderName), 0);
                            var directoryName = Path.GetDirectoryName(mediaBaseModel.MediaSummary.GetOutsourcingInfo().MediaFilePath!);
                            if (directoryName == null)
                            {
                                _logger.Error($"File '{mediaBaseModel.MediaSummary.GetOutsourcingInfo().MediaFilePath!}' not found.");
                                throw new FileNotFoundException(mediaBaseModel.MediaSummary.GetOutsourcingInfo().MediaFilePath!);
                            }
                            _chunkService.CopyDirectory(folderName, Path.Combine(directoryName, Path.GetFileNameWithoutExtension(filename)));
                        }
                    }
                }
                _logger.Info($"Media '{mediaBaseModel}' was successfully relocated from '{filename}'.");
            }
            catch (Exception e)
            {
                _logger.Error($"Relocation media '{mediaBaseModel}' from '{filename}' failed.", e);
                // The original exception is kept as the inner exception, and the summary
                // identifies which node failed.
                throw new OwsMediaRelocationException(mediaBaseModel.MediaSummary, e);
            }
        }

        private string BuildOutsourcingDirectoryName(TypedMediaSummary mediaBaseModel)
        {
            // The 24-hour format yields the prefix followed by year-month-day, two hyphens, then
            // hours, minutes and seconds without separators.
            return $"SIDEXIS_DATA_{mediaBaseModel.GetOutsourcingInfo().OutsourcedDate:yyyy-MM-dd--HHmmss}";
        }

        private string BuildOutsourcingDirectory(TypedMediaSummary mediaBaseModel, string relocationDirectory)
        {
            return GetOutsourcingType(mediaBaseModel) == OutsourcingType.SifiledbOutsourcedtable ? Path.Combine(relocationDirectory, BuildOutsourcingDirectoryName(mediaBaseModel)) : relocationDirectory;
        }

        private string BuildRelocationFilePath(TypedMediaSummary mediaBaseModel, string relocationDirectory)
        {
            // When OutsourcedFile is null, the resulting path is just the outsourcing directory.
            return Path.Combine(BuildOutsourcingDirectory(mediaBaseModel, relocationDirectory), mediaBaseModel.GetOutsourcingInfo().OutsourcedFile ?? string.Empty);
        }

        private void Migrate(IRootTreeNode<TypedMediaSummary> mediaBaseRoot)
        {
            using (var progressSequence = _progressSequenceFactory())
            {
                progressSequence.PublishStart(Resources.MigrationProgressMessage, string.Format(Resources.MigrationProgressLongMessage), 0);
                // Migration is keyed by the root guid only and runs once, after every node in the
                // tree has been saved.
                _mediaMigrationDataService.Migrate(mediaBaseRoot.MediaSummary.Guid);
            }
        }
        
        /// <summary>
        /// A relocation directory is valid when it is an absolute path without invalid characters.
        /// </summary>
        private static bool CheckRelocationgDirectory(string? relocationDirectory)
        {
            // The null check short-circuits, so the null-forgiving dereference never sees null.
            return !string.IsNullOrWhiteSpace(relocationDirectory)
                   && relocationDirectory!.IndexOfAny(Path.GetInvalidPathChars()) < 0
                   && Path.IsPathRooted(relocationDirectory);
        }

        private string? GetXGEmigrationPath()
        {
            // The COM object is created on every call; if the ProgID is not registered, a null
            // type reaches CreateInstance and throws, which GetOutsourcingDirectory does not
            // catch.
            var iniFile = (IOptionsManager)Activator.CreateInstance(Type.GetTypeFromProgID("SIDEXISNG.OptionsManager")!)!;
            // Reads ImmigrationPath from the Emigration section of sifiledb.ini; the empty default
            // then fails the directory check.
            return iniFile.GetOption("sifiledb.ini/Emigration/ImmigrationPath", string.Empty);
        }
    }
}
