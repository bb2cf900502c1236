/*
 * Backs a system health page: it shows client and server facts as category/value rows, lists
 * server disks and partitions, and holds a fixed set of test view models that coordinate through
 * it. The client and server refreshes are async void command handlers that share one
 * _isMeasurementRunning flag, which both commands read as their CanExecute. Each refresh blanks
 * its rows, hides the list behind a busy indicator, fills the rows from one fetch, shows the list
 * again, then fetches slower data (last OS update, and server CPU load) and logs the combined
 * result. Initialize starts the server refresh and then the client refresh without awaiting, so
 * both can be in flight at once.
 */
using Microsoft.Win32;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.UI.Controls.OptionsControl;
using VelnoLin.Presentation.Common;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Tools.Extensions.WebApi;
using Evvovik.SystemHealth.ClientModule.Models;
using Evvovik.SystemHealth.ClientModule.Notifications;
using Evvovik.SystemHealth.ClientModule.Properties;
using Evvovik.SystemHealth.ClientModule.RestClients;
using Evvovik.SystemHealth.Common;
using Evvovik.SystemHealth.Contracts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Evvovik.SystemHealth.ClientModule.ViewModels;

/// <summary>
/// Implements ITestCoordinator: every test view model built in the constructor receives this
/// instance and reports the active test through RunningTestInstance.
/// </summary>
public class SystemHealthViewModel : ViewModelBase, ITestCoordinator
{
    /// <summary>
    /// Called once per test view model and once per server refresh, so each consumer gets its own
    /// call's result rather than a shared field.
    /// </summary>
    private readonly Func<ILoggerService> _loggerFactory;
    /// <summary>
    /// Each side has a list/busy-indicator pair that the refresh methods always set to opposite
    /// values: list Hidden with indicator Visible while fetching, list Visible with indicator
    /// Collapsed otherwise.
    /// </summary>
    private Visibility _clientDisplayListVisibility;
    private Visibility _clientBusyIndicatorVisibility;
    private Visibility _serverDisplayListVisibility;
    private Visibility _serverBusyIndicatorVisibility;

    private readonly IModuleInitializationService _moduleInitializationService;

    /// <summary>
    /// Shared by both refreshes: set true when either starts, cleared in its finally block, and
    /// read by both commands' CanExecute lambdas.
    /// </summary>
    private bool _isMeasurementRunning;
    private readonly Func<IClientSystemHealthModel> _clientSystemHealthModelFactory;
    private readonly ILogger _systemHealthLogger;
    /// <summary>
    /// Backing field for RunningTestInstance; written only through the property so the tests are
    /// notified.
    /// </summary>
    private TestViewModelBase _runningTestInstance;
    private readonly IDialogService _dialogService;
    private readonly OwsCommand _getClientSystemInformationCommand;
    /// <summary>
    /// Filled once in the constructor with seven tests; nothing shown here adds or removes items
    /// later.
    /// </summary>
    private readonly ObservableCollection<TestViewModelBase> _testViewModels;
    private readonly OwsCommand _getServerSystemInformationCommand;
    private readonly ObservableCollection<SystemHealthDisplayItemViewModel> _serverDisplayItems;
    private readonly ObservableCollection<SystemHealthDisplayItemViewModel> _clientDisplayItems;
    private readonly ObservableCollection<StorageDisplayItemViewModel> _storageDisplayItems;
    private readonly ObservableCollection<PartitionDisplayItemViewModel> _partitionDisplayItems;

    public SystemHealthViewModel(Func<ILoggerService> loggerFactory, 
        NotificationMonitor notificationMonitor, 
        IVolumeService volumeService, 
        IMediaBaseDataService mediaBaseDataService, 
        ILocker locker, 
        IOwsCategorizedConfiguration categorizedConfiguration,
        Func<IClientSystemHealthModel> clientSystemHealthModelFactory, 
        IModuleInitializationService moduleInitializationService,
        IDialogService dialogService)
    {
        _loggerFactory = loggerFactory;
        _dialogService = dialogService;
        // Named logger that receives the final client and server information records.
        _systemHealthLogger = _loggerFactory().GetLogger("SystemHealth");
        _clientSystemHealthModelFactory = clientSystemHealthModelFactory;
        // Only this dependency is null-checked here; a null throws ArgumentException with the
        // interface name as parameter name, while the other arguments are stored as passed.
        _moduleInitializationService = moduleInitializationService ?? throw new ArgumentException("Cannot be null!", nameof(IModuleInitializationService));
        // CanExecute reads the flag whenever it is queried; the finally blocks of both refreshes
        // call RaiseAllRaiseCanExecuteChangedEvents so bound controls re-query once a run ends.
        _getServerSystemInformationCommand = new OwsCommand(GetServerSystemInformation, arg => !_isMeasurementRunning);
        _getClientSystemInformationCommand = new OwsCommand(GetClientSystemInformation, arg => !_isMeasurementRunning);

        // Start in the idle state: lists shown, busy indicators collapsed.
        _clientDisplayListVisibility = Visibility.Visible;
        _clientBusyIndicatorVisibility = Visibility.Collapsed;
        _serverDisplayListVisibility = Visibility.Visible;
        _serverBusyIndicatorVisibility = Visibility.Collapsed;
        _storageDisplayItems = new ObservableCollection<StorageDisplayItemViewModel>();
        _partitionDisplayItems = new ObservableCollection<PartitionDisplayItemViewModel>();
        _serverDisplayItems = new ObservableCollection<SystemHealthDisplayItemViewModel>();
        _clientDisplayItems = new ObservableCollection<SystemHealthDisplayItemViewModel>();
        // The order of this initializer is the order tests appear in TestViewModelItems; each test
        // gets this coordinator and its own logger service from a separate factory call.
        _testViewModels = new ObservableCollection<TestViewModelBase>
        {
            new VolumeCompressionTestViewModel(this, loggerFactory(), volumeService, mediaBaseDataService, locker, categorizedConfiguration, _dialogService),
            new DBAnalysisTestViewModel(this, loggerFactory(), _dialogService),
            new NotificationAnalysisTestViewModel(this, loggerFactory(), notificationMonitor, _dialogService),
            new NetworkSpeedTestViewModel(this, loggerFactory(), _dialogService),
            new NetworkAndDiskSpeedTestViewModel(this, loggerFactory(), _dialogService),
            new DiskReadSpeedTestViewModel(this, loggerFactory(), _dialogService),
            new DiskWriteSpeedTestViewModel(this, loggerFactory(), _dialogService)
        };

        // Creates both row sets with blank values before any fetch, so the lists show every
        // category immediately and the row order is fixed by these first inserts.
        AddServerDisplayItems();
        AddClientDisplayItems();
    }

    public OwsCommand GetClientSystemInformationCommand => _getClientSystemInformationCommand;

    /// <summary>
    /// Tests set this to claim or release the running slot; there is no equality check, so every
    /// assignment, including the same value or null, notifies all tests.
    /// </summary>
    public TestViewModelBase RunningTestInstance
    {
        get => _runningTestInstance;
        set
        {
            _runningTestInstance = value;
            // The field is written first, so a test that reads RunningTestInstance inside its
            // RunningTestHasChanged callback already sees the new value.
            TestViewModelItems.ForEach(it => it.RunningTestHasChanged());
        }
    }

    public ObservableCollection<TestViewModelBase> TestViewModelItems => _testViewModels;

    public OwsCommand GetServerSystemInformationCommand => _getServerSystemInformationCommand;

    public ObservableCollection<SystemHealthDisplayItemViewModel> ServerDisplayItems => _serverDisplayItems;

    public ObservableCollection<SystemHealthDisplayItemViewModel> ClientDisplayItems => _clientDisplayItems;

    public ObservableCollection<StorageDisplayItemViewModel> StorageDisplayItems => _storageDisplayItems;

    public ObservableCollection<PartitionDisplayItemViewModel> PartitionDisplayItems => _partitionDisplayItems;
        
    /// <summary>
    /// The four visibility setters raise PropertyChanged only on a real change, so the repeated
    /// assignments in the refresh methods and their finally blocks cause no redundant
    /// notifications.
    /// </summary>
    public Visibility ClientDisplayListVisibility
    {
        get => _clientDisplayListVisibility;
        set
        {
            if (_clientDisplayListVisibility == value)
                return;

            _clientDisplayListVisibility = value;
            RaisePropertyChanged(nameof(ClientDisplayListVisibility));
        }
    }

    public Visibility ClientBusyIndicatorVisibility
    {
        get => _clientBusyIndicatorVisibility;
        set
        {
            if (_clientBusyIndicatorVisibility == value)
                return;

            _clientBusyIndicatorVisibility = value;
            RaisePropertyChanged(nameof(ClientBusyIndicatorVisibility));
        }
    }

    public Visibility ServerDisplayListVisibility
    {
        get => _serverDisplayListVisibility;
        set
        {
            if (_serverDisplayListVisibility == value)
                return;

            _serverDisplayListVisibility = value;
            RaisePropertyChanged(nameof(ServerDisplayListVisibility));
        }
    }

    public Visibility ServerBusyIndicatorVisibility
    {
        get => _serverBusyIndicatorVisibility;
        set
        {
            if (_serverBusyIndicatorVisibility == value)
                return;

            _serverBusyIndicatorVisibility = value;
            RaisePropertyChanged(nameof(ServerBusyIndicatorVisibility));
        }
    }

    /// <summary>
    /// Both refresh methods are async void, so this returns as soon as each reaches its first
    /// await; the server run is started first.
    /// </summary>
    public void Initialize()
    {
        GetServerSystemInformation(this);
        GetClientSystemInformation(this);
    }

    public string NoWarrantyText => Resources.NoWarranty_Disclaimer;

    /// <summary>
    /// Rows are matched on category, so a category appears at most once and row order is fixed by
    /// first insertion. Later calls only replace Info. A null value is stored as a null Info.
    /// </summary>
    private static void AddOrUpdateDisplayItem(ObservableCollection<SystemHealthDisplayItemViewModel> items, string category, string value)
    {
        // Exact string comparison on Category with a linear scan; the row lists are small and
        // fixed.
        var displayItem = items.FirstOrDefault(item => item.Category == category);
        if (displayItem == null)
            items.Add(new SystemHealthDisplayItemViewModel(category, SystemInformationHelper.GetDescription(category), value, Visibility.Hidden, System.Windows.Media.Brushes.Transparent));
        else
            displayItem.Info = value;
    }

    /// <summary>
    /// Client refresh in two phases: system information with startup times, then last Windows
    /// update. The sender argument is unused. All exceptions are caught inside, so none escape the
    /// async void method.
    /// </summary>
    private async void GetClientSystemInformation(object sender)
    {
        try
        {
            try
            {
                // Set before the first await so both commands report they cannot execute while
                // this run is active.
                _isMeasurementRunning = true;
                // Blanks every client value while keeping the row order; rows the fetch never
                // reaches stay empty after an error.
                AddClientDisplayItems();
                // Hidden rather than Collapsed keeps the list's layout space while the busy
                // indicator shows.
                ClientDisplayListVisibility = Visibility.Hidden;
                ClientBusyIndicatorVisibility = Visibility.Visible;

                // A fresh model is taken from the factory on every refresh.
                var model = _clientSystemHealthModelFactory();
                // Passes CancellationToken.None, so neither fetch in this method can be cancelled
                // from here.
                var info = await model.GetSystemInformationAsync(CancellationToken.None);
                AddOrUpdateDisplayItem(ClientDisplayItems, SystemInformationHelper.MachineNameKey, info.MachineName);
                AddOrUpdateDisplayItem(ClientDisplayItems, SystemInformationHelper.OsVersionKey, info.OsVersion);
                AddOrUpdateDisplayItem(ClientDisplayItems, SystemInformationHelper.LanguageKey, info.Language);
                AddOrUpdateDisplayItem(ClientDisplayItems, SystemInformationHelper.CalendarKey, info.Calendar);
                AddOrUpdateDisplayItem(ClientDisplayItems, SystemInformationHelper.NumberFormatKey, info.NumberFormat);
                // bool.ToString yields "True" or "False", which is what the row shows.
                AddOrUpdateDisplayItem(ClientDisplayItems, SystemInformationHelper.IsNorvalinLoadedKey, info.IsNorvalinSuiteLoaded.ToString());
                // Custom TimeSpan format with escaped separators: 1.2345 seconds becomes
                // "00:00:01,23" (hundredths are truncated); hh is the hours component only, so
                // whole days are not shown. A missing value shows "n.a.".
                AddOrUpdateDisplayItem(ClientDisplayItems, SystemInformationHelper.CoreModulesStartupTimeKey,
                    info.CoreModulesStartupTime.HasValue ? info.CoreModulesStartupTime.Value.ToString("hh\\:mm\\:ss\\,ff") : "n.a.");
                AddOrUpdateDisplayItem(ClientDisplayItems, SystemInformationHelper.ExtensionModulesStartupTimeKey,
                    info.ExtensionModulesStartupTime.HasValue ? info.ExtensionModulesStartupTime.Value.ToString("hh\\:mm\\:ss\\,ff") : "n.a.");
                AddOrUpdateDisplayItem(ClientDisplayItems, SystemInformationHelper.ApiExtensionsStartupTimeKey,
                    info.ApiExtensionsStartupTime.HasValue ? info.ApiExtensionsStartupTime.Value.ToString("hh\\:mm\\:ss\\,ff") : "n.a.");
                AddOrUpdateDisplayItem(ClientDisplayItems, SystemInformationHelper.ModulesTotalStartupTimeKey,
                    info.ModulesTotalStartupTime.HasValue ? info.ModulesTotalStartupTime.Value.ToString("hh\\:mm\\:ss\\,ff") : "n.a.");
                AddOrUpdateDisplayItem(ClientDisplayItems, SystemInformationHelper.MainWindowStartupTimeKey,
                    info.MainWindowStartupTime.HasValue ? info.MainWindowStartupTime.Value.ToString("hh\\:mm\\:ss\\,ff") : "n.a.");
                // The list is shown after the first phase, so the main rows are visible while the
                // last-update row is still blank and the second fetch runs.
                ClientDisplayListVisibility = Visibility.Visible;
                ClientBusyIndicatorVisibility = Visibility.Collapsed;

                // Second, separate fetch on the same model instance; its result fills the row that
                // the first phase left blank.
                var winUpdateInfo = await model.GetWinUpdatesInformationAsync(CancellationToken.None);
                AddOrUpdateDisplayItem(ClientDisplayItems, SystemInformationHelper.OsLastUpdateKey, winUpdateInfo.OsLastUpdate);
                // Copied into the first result before logging so the single log entry includes the
                // last-update value.
                info.OsLastUpdate = winUpdateInfo.OsLastUpdate;
                LoggerHelper.LogClientSystemInformation(_systemHealthLogger, info);
            }
            catch (Exception e)
            {
                // Shows only the exception message; rows already filled keep their new values and
                // the rest keep the blanks from AddClientDisplayItems.
                _dialogService.ShowUserMessage("Error", e.Message, OptionsIcon.Error);
            }
        }
        finally
        {
            // Runs on success and failure alike: restores the idle visibility, clears the shared
            // flag and lets both commands re-evaluate CanExecute.
            ClientDisplayListVisibility = Visibility.Visible;
            ClientBusyIndicatorVisibility = Visibility.Collapsed;
            _isMeasurementRunning = false;
            RaiseAllRaiseCanExecuteChangedEvents();
        }
    }

    /// <summary>
    /// Server refresh in three requests (system information, CPU load, last Windows update) through
    /// a client built from stored configuration; sender is unused and exceptions are caught inside,
    /// as in the client refresh.
    /// </summary>
    private async void GetServerSystemInformation(object sender)
    {
        try
        {
            try
            {
                _isMeasurementRunning = true;
                AddServerDisplayItems();
                ServerDisplayListVisibility = Visibility.Hidden;
                ServerBusyIndicatorVisibility = Visibility.Visible;

                // A new client and logger service are created per refresh.
                SystemHealthClient client = new SystemHealthClient(SystemHealthClient.GetConfiguration(), _loggerFactory());
                // ConfigureAwait(true) resumes on the captured context, which the following
                // updates to bound ObservableCollections and visibility properties rely on.
                var info = await client.GetServerSystemInformationAsync(CancellationToken.None).ConfigureAwait(true);

                AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.MachineNameKey, info.MachineName);
                AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.CalendarKey, info.Calendar);
                AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.OsVersionKey, info.OsVersion);
                AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.LanguageKey, info.Language);
                AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.NumberFormatKey, info.NumberFormat);
                // Byte counts are turned into readable size strings by
                // SystemInformationHelper.FormatFileSize.
                AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.RamSizeKey, SystemInformationHelper.FormatFileSize(info.RamSize));
                AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.VirtualMemorySizeKey, SystemInformationHelper.FormatFileSize(info.VirtualMemorySize));
                AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.CpuTypeKey, info.CpuType);
                AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.PageFileSizeKey, SystemInformationHelper.FormatFileSize(info.PageFileSize));
                AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.IsVirtualMachineKey, info.IsVirtualMachine.ToString());
                AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.IsRaidInUseKey, info.IsRaidInUse.ToString());
                AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.IsPDataRemoteKey, info.IsPDataRemote.ToString());
                AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.IsSPDataRemoteKey, info.IsSPDataRemote.ToString());
                AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.DBServerNameKey, info.DBServerName);
                AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.DBDataPathKey, info.DBDataPath);
                AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.DBLogPathKey, info.DBLogPath);
                AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.DBTempPathKey, info.DBTempPath);
                // "n2" uses the current culture: 42.5 becomes "42.50 %" under an English culture,
                // with a comma decimal separator in others.
                AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.RamUtilizationKey, info.RamUtilization.ToString("n2") + " %");
                AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.TotalStartupTimeKey,
                    info.TotalStartupTime.HasValue ? info.TotalStartupTime.Value.ToString("hh\\:mm\\:ss\\,ff") : "n.a.");
                // Disks and partitions replace their lists entirely instead of being matched like
                // the category rows.
                AddStorages(info.HardDisks);
                AddPartitions(info.Partitions);
                // The list is revealed before the CPU and update requests, so those two rows stay
                // blank until their calls return.
                ServerDisplayListVisibility = Visibility.Visible;
                ServerBusyIndicatorVisibility = Visibility.Collapsed;

                // CPU utilization comes from its own request after the main information has been
                // displayed.
                var cpuInfo = await client.GetCpuUtilizationAsync(CancellationToken.None).ConfigureAwait(true);
                AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.CpuUtilizationKey, $"{cpuInfo.ToString("n2")} %");

                var winUpdate = await client.GetLastWinUpdateInfoAsync(CancellationToken.None).ConfigureAwait(true);
                AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.OsLastUpdateKey, winUpdate);

                // Both late values are written into the first result before logging, so the log
                // holds one complete server record.
                info.CpuUtilization = cpuInfo;
                info.OsLastUpdate = winUpdate;
                LoggerHelper.LogServerSystemInformation(_systemHealthLogger, info);
            }
            catch (Exception e)
            {
                // Same error handling as the client refresh: message shown, partial row values
                // kept.
                _dialogService.ShowUserMessage("Error", e.Message, OptionsIcon.Error);
            }

        }
        finally
        {
            // Restores the idle state and re-enables both commands whether or not the requests
            // succeeded.
            ServerDisplayListVisibility = Visibility.Visible;
            ServerBusyIndicatorVisibility = Visibility.Collapsed;
            _isMeasurementRunning = false;
            RaiseAllRaiseCanExecuteChangedEvents();
        }
    }

    /// <summary>
    /// Clears first, then adds one view model per entry in the given order; a null list throws in
    /// the foreach after the clear, leaving the storage list empty and the exception to the
    /// caller's catch.
    /// </summary>
    private void AddStorages(List<StorageInfo> storageInfos)
    {
        StorageDisplayItems.Clear();
        foreach (var storageInfo in storageInfos)
        {
            StorageDisplayItemViewModel storageDisplayItemViewModel = new StorageDisplayItemViewModel(storageInfo);
            StorageDisplayItems.Add(storageDisplayItemViewModel);
        }
    }

    /// <summary>
    /// Same clear-and-rebuild pattern as AddStorages, for partitions.
    /// </summary>
    private void AddPartitions(List<PartitionInfo> partitionInfos)
    {
        PartitionDisplayItems.Clear();
        foreach (var partitionInfo in partitionInfos)
        {
            PartitionDisplayItemViewModel partitionDisplayItemViewModel = new PartitionDisplayItemViewModel(partitionInfo);
            PartitionDisplayItems.Add(partitionDisplayItemViewModel);
        }
    }

    /// <summary>
    /// The call order here sets the server row order on the first call; later refresh calls only
    /// blank the values, and the fetch fills them in a different order without moving rows.
    /// </summary>
    private void AddServerDisplayItems()
    {
        // An empty string marks a value not yet fetched; AddOrUpdateDisplayItem overwrites it in
        // place on later calls.
        AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.MachineNameKey, "");
        AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.CpuTypeKey, "");
        AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.CpuUtilizationKey, "");
        AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.DBServerNameKey, "");
        AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.DBDataPathKey, "");
        AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.DBLogPathKey, "");
        AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.DBTempPathKey, "");
        AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.IsPDataRemoteKey, "");
        AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.IsSPDataRemoteKey, "");
        AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.IsRaidInUseKey, "");
        AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.IsVirtualMachineKey, "");
        AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.OsVersionKey, "");
        AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.OsLastUpdateKey, "");
        AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.RamSizeKey, "");
        AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.RamUtilizationKey, "");
        AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.VirtualMemorySizeKey, "");
        AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.PageFileSizeKey, "");
        AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.LanguageKey, "");
        AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.CalendarKey, "");
        AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.NumberFormatKey, "");
        AddOrUpdateDisplayItem(ServerDisplayItems, SystemInformationHelper.TotalStartupTimeKey, "");
    }

    /// <summary>
    /// Client rows in display order; the last-update row sits third even though its value arrives
    /// last.
    /// </summary>
    private void AddClientDisplayItems()
    {
        AddOrUpdateDisplayItem(ClientDisplayItems, SystemInformationHelper.MachineNameKey, "");
        AddOrUpdateDisplayItem(ClientDisplayItems, SystemInformationHelper.OsVersionKey, "");
        AddOrUpdateDisplayItem(ClientDisplayItems, SystemInformationHelper.OsLastUpdateKey, "");
        AddOrUpdateDisplayItem(ClientDisplayItems, SystemInformationHelper.LanguageKey, "");
        AddOrUpdateDisplayItem(ClientDisplayItems, SystemInformationHelper.CalendarKey, "");
        AddOrUpdateDisplayItem(ClientDisplayItems, SystemInformationHelper.NumberFormatKey, "");
        AddOrUpdateDisplayItem(ClientDisplayItems, SystemInformationHelper.CoreModulesStartupTimeKey, "");
        AddOrUpdateDisplayItem(ClientDisplayItems, SystemInformationHelper.ExtensionModulesStartupTimeKey, "");
        AddOrUpdateDisplayItem(ClientDisplayItems, SystemInformationHelper.ApiExtensionsStartupTimeKey, "");
        AddOrUpdateDisplayItem(ClientDisplayItems, SystemInformationHelper.ModulesTotalStartupTimeKey, "");
        AddOrUpdateDisplayItem(ClientDisplayItems, SystemInformationHelper.MainWindowStartupTimeKey, "");
        AddOrUpdateDisplayItem(ClientDisplayItems, SystemInformationHelper.IsNorvalinLoadedKey, "");
    }

    /// <summary>
    /// Both commands share one flag, so each refresh must re-raise CanExecuteChanged on both, not
    /// only on its own command.
    /// </summary>
    private void RaiseAllRaiseCanExecuteChangedEvents()
    {
        GetServerSystemInformationCommand.RaiseCanExecuteChangedEvent();
        GetClientSystemInformationCommand.RaiseCanExecuteChangedEvent();
    }
}
