using System;
using System.Configuration;
using System.Globalization;
using System.Linq;

namespace Evvovik.Exposure.Client
{
    using VelnoLin.Data.ChunkManagement.Contracts;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Tools.Extensions.Memory.Contracts;
    using VelnoLin.Fundamentals.UI.Controls.Dialog;
    using VelnoLin.Shell.Contracts.Dialog;
    using VelnoLin.Tools;
    using VelnoLin.Resources.Properties;
    using Evvovik.Exposure.Resources.Properties;
    using Evvovik.Sidexis.Business.Common.Configuration;
    using SidexisCommon = Evvovik.Sidexis.Common.Resources.Properties.Resources;
    using Option = VelnoLin.Fundamentals.UI.Controls.Dialog.Option;

    /// <summary>
    /// Manages the sequence of dialogs required for the exposure.
    /// </summary>
    public class ExposureDialogs
    {
        #region Fields

        /// <summary>
        /// The chunk service
        /// </summary>
        private readonly IChunkService _chunkService;

        /// <summary>
        /// The dialog service
        /// </summary>
        private readonly IDialogService _dialogService;

        /// <summary>
        /// The logger
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// The memory information
        /// </summary>
        private readonly IMemoryInfo _memoryInfo;

        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="ExposureDialogs"/> class.</summary>
        /// <param name="chunkService">The chunk service.</param>
        /// <param name="dialogService">The dialog service.</param>
        /// <param name="memoryInfo">The memory information.</param>
        /// <param name="logger">The logger.</param>
        public ExposureDialogs(IChunkService chunkService, IDialogService dialogService, IMemoryInfo memoryInfo, ILogger logger)
        {
            this._chunkService = chunkService;
            this._dialogService = dialogService;
            this._memoryInfo = memoryInfo;
            this._logger = logger;
        }

        #endregion

        #region Template Information

        /// <summary>
        /// Template was deleted after template list loaded, information that exposure cannot be started with
        /// this template, as there is no block available on system for it.
        /// </summary>
        /// <param name="logicName">The logic name.</param>
        public void TemplateDeletedInformation(string logicName)
        {
            _logger.Info("The template with logical name '" +
                               logicName +
                               "' cannot be used for exposure as it has been deleted in the meantime.");

            _dialogService.ShowOptionsDialog(
                new OptionsDialogData(
                    ApplicationInfo.Product,
                    string.Format(CultureInfo.CurrentUICulture,
                                  Resources.ViewsetTemplateDeletedInfoMessage, logicName),
                    new[]
                    {
                        new Option(
                            VelnoLin.Resources.Properties.BasicResources.Ok,
                            new Uri("pack://application:,,,/VelnoLin.Fundamentals.UI.Controls;component/Resources/Icons/IconApply.png"))
                    }.ToList()));
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Asserts the free memory of the system in comparison to the given required memory. If not enough memory is available
        /// this method shows a corresponding hint to the user and returns false.
        /// </summary>
        /// <param name="requiredMemory">The required memory in MB</param>
        /// <returns>
        /// True if enough memory is available; otherwise false.
        /// </returns>
        public bool AssertEnoughMemory(int requiredMemory)
        {
            float freeMemoryInKb;
            // The RAM check runs only when configuration enables it; when disabled, IsEnoughRam is
            // not called and the out value is never read.
            if (RamForExposureConfiguration.CheckRequiredRam && !this.IsEnoughRam(requiredMemory, out freeMemoryInKb))
            {
                this._logger.Warn(string.Format(
                    "Not enough memory. Free Memory is {0} KB, required memory is {1} KB", freeMemoryInKb,
                                                requiredMemory*1024));
                this._dialogService.ShowOptionsDialog(
                    new OptionsDialogData(
                        ApplicationInfo.Product,
                        string.Format(Resources.NotEnoughMemoryVerbose,
                                      requiredMemory*1024, freeMemoryInKb),
                        new[]
                        {
                            new Option(
                                VelnoLin.Resources.Properties.BasicResources.Ok,
                                new Uri("pack://application:,,,/VelnoLin.Fundamentals.UI.Controls;component/Resources/Icons/IconApply.png"))
                        }.ToList()));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shows the acquisition start dialog.
        /// </summary>
        public void ShowMessageDeviceAquisitionStartNotPossible()
        {
            _dialogService.ShowOptionsDialog(
                new OptionsDialogData(ApplicationInfo.Product, SidexisCommon.DeviceAquisitionStartNotPossible,
                                      new[]
                                          {
                                              new Option(BasicResources.Ok, new Uri("pack://application:,,,/VelnoLin.Fundamentals.UI.Controls;component/Resources/Icons/IconApply.png"))
                                          }.ToList()));
        }

        /// <summary>
        /// Asserts that the free memory is above the required memory.
        /// </summary>
        /// <param name="requiredDiskspace">Half DXG size.</param>
        /// <returns>
        ///     <c>true</c> if above; <c>false</c> if the required memory exceeds the available memory.
        /// </returns>
        public bool AssertEnoughMemoryAndDiskSpace(int requiredDiskspace)
        {
            // Short-circuit order: the disk space store is queried and a second dialog can appear
            // only after the memory check passes, so the user sees at most one failure dialog.
            return this.AssertEnoughMemory(RamForExposureConfiguration.RequiredRamInMB) &&
                   this.AssertEnoughDiskSpace(requiredDiskspace);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Determines whether [is enough ram] [the specified required space in mb].
        /// </summary>
        /// <param name="requiredSpaceInMB">The required space in mb.</param>
        /// <param name="freeMemoryInKB">The free memory in Kb.</param>
        /// <returns>
        /// True if enough ram available (including some tolerance) else false.
        /// </returns>
        private bool IsEnoughRam(int requiredSpaceInMB, out float freeMemoryInKB)
        {
            bool isEnoughRam;
            try
            {
                // Integer division of the byte count by 1024 truncates before the value becomes a
                // float, so any fractional kilobyte is dropped.
                freeMemoryInKB = this._memoryInfo.FreeMemoryInBytes/1024;
                // The cast to ulong happens before the multiplications, so a large MB value such
                // as 4096 gives 4294967296 bytes instead of overflowing int.
                isEnoughRam = this._memoryInfo.IsMemoryAvailable(
                    ((ulong) requiredSpaceInMB*1024*1024));
            }
            catch (Exception ex)
            {
                this._logger.Error(ex);
                // On failure the check passes so acquisition is not blocked, and the reported
                // figure is the required value in MB, not a measured KB value.
                freeMemoryInKB = requiredSpaceInMB;
                isEnoughRam = true;
            }

            return isEnoughRam;
        }

        /// <summary>
        /// Asserts that the free disk space is above the required disk space.
        /// </summary>
        /// <param name="requiredSpaceInKB">The required space in kilobytes.</param>
        /// <returns>
        ///     <c>true</c> if above; <c>false</c> if the required memory exceeds the available disk space.
        /// </returns>
        private bool AssertEnoughDiskSpace(int requiredSpaceInKB)
        {
            long freeDiskInKB;
            if (ShouldSkipServiceCall())
            {
                // When the setting disables the check, both the minimum-space rule and the
                // required-space rule are skipped.
                _logger.Warn("IgnorePDataSizeCheckOnAcquisition was true; acquisition check with ChunkService is disabled.");
                return true;
            }

            // If the chunk service throws, the free space counts as 0, so the minimum check fails
            // unless the configured minimum is below 1 KB.
            freeDiskInKB = (long) (this.GetFreeDiskSpace() / 1024);

            // check that minimum is always available
            var minimumPDataSize = SidexisCommonConfiguration.MinimumPDataSizeOnAcquisitionInByte / 1024;
            // This configured floor is checked before the per-call requirement, so it applies even
            // when the caller asks for less.
            if (freeDiskInKB < minimumPDataSize)
            {
                // Arguments are passed as required then free, while the log message text names
                // PDATA first and the minimum second; PromptNotEnoughDiskSpaceMessage swaps them
                // back when logging.
                this.PromptNotEnoughDiskSpaceMessage(
                    "The free PDATA disk space is smaller than the configured minimum space (in kB). PDATA: {0} - Minimum: {1}",
                    minimumPDataSize, freeDiskInKB);
                return false;
            }

            // The requirement is in KB, so it is compared against the truncated KB value of the
            // free space.
            if (freeDiskInKB < requiredSpaceInKB)
            {
                this.PromptNotEnoughDiskSpaceMessage(
                    "Not enough disk space (in kB). Free disc space is {0}, required disc space is {1}",
                    requiredSpaceInKB, freeDiskInKB);
                return false;
            }

            return true;
        }

        private static bool ShouldSkipServiceCall()
        {
            string ignoreCheckAsString = ConfigurationManager.AppSettings["IgnorePDataSizeCheckOnAcquisition"];
            bool ignoreCheck;
            
            // A missing or unparsable value keeps the check enabled; only a value that parses as
            // true skips it.
            if (ignoreCheckAsString != null && bool.TryParse(ignoreCheckAsString, out ignoreCheck))
                return ignoreCheck;

            return false;
        }

        /// <summary>
        /// Gets the free disk space.
        /// </summary>
        /// <returns>Number of Bytes left on the drive.</returns>
        private ulong GetFreeDiskSpace()
        {
            ulong freeSpaceInBytes;
            try
            {
                freeSpaceInBytes = _chunkService.GetAvailableSpaceInPData();
            }
            catch (Exception ex)
            {
                this._logger.Error(ex.Message, ex);
                // A value of 0 makes the caller report insufficient space instead of letting the
                // exception escape.
                freeSpaceInBytes = 0;
            }

            return freeSpaceInBytes;
        }

        /// <summary>
        /// Prompts the not enough disk space message.
        /// </summary>
        /// <param name="logMessage">The log message.</param>
        /// <param name="requiredSpace">The required space in kB.</param>
        /// <param name="freeDiskSpace">The free disk space in kB.</param>
        private void PromptNotEnoughDiskSpaceMessage(string logMessage, long requiredSpace, long freeDiskSpace)
        {
            // The log receives free space first and required space second, while the dialog text
            // receives them the other way round.
            this._logger.WarnFormat(logMessage, freeDiskSpace, requiredSpace);
            this._dialogService.ShowOptionsDialog(
                new OptionsDialogData(ApplicationInfo.Product,
                                      string.Format(
                                          Resources.NotEnoughDiskSpaceVerbose,
                                          requiredSpace, freeDiskSpace),
                                      new[]
                                          {
                                              new Option(
                                                  VelnoLin.Resources.Properties.BasicResources.Ok,
                                                  new Uri("pack://application:,,,/VelnoLin.Fundamentals.UI.Controls;component/Resources/Icons/IconApply.png"))
                                          }.ToList()));
        }

        #endregion
    }
}
