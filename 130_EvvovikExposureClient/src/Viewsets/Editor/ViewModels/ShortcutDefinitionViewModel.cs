/*
 * Lets the user pick a supported X-ray device and an editor template as a shortcut, and stores
 * that choice through the adapter. The constructor starts loading templates on a background
 * worker. It then builds the device list, subscribes to device register and unregister events, and
 * reads any stored shortcut to set a baseline. When templates arrive, HandleTemplatesLoaded
 * resolves the baseline template by name and selects it. Each change to a selection compares the
 * current choice with the baseline to set IsModified, which enables the Apply command. PerformSave
 * writes the choice and makes it the new baseline.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Microsoft.Expression.Interactivity.Core;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Order;
using VelnoLin.Tools.Extensions;
using Evvovik.Exposure.Common.Viewsets.Interfaces;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Exposure;
using Evvovik.Sidexis.Business.Common.Device;

namespace Evvovik.Exposure.Client.Viewsets.Editor.ViewModels
{
    public class ShortcutDefinitionViewModel : ViewModelBase
    {
        /// <summary>
        /// Attached to HandleLoadTemplates and HandleTemplatesLoaded in the constructor and
        /// detached in Dispose.
        /// </summary>
        private readonly BackgroundWorker _backgroundWorker;
        private bool _isDisposed;
        private readonly ViewsetEditorAdapter _adapter;
        private readonly IDeviceManager _deviceManager;
        private bool _isModified;
        private ItemDescriptor<ITemplateViewModel> _selectedDescriptor;
        private DeviceViewModelWithVersion _selectedDeviceViewModel;
        private bool _shortcutDefinitionVisibility;
        private bool _isShortcutInvalid;
        /// <summary>
        /// Baseline device; UpdateIsModified compares the selection with it, OnResetShortcut clears
        /// it and PerformSave replaces it.
        /// </summary>
        private DeviceViewModelWithVersion _initialDeviceViewModel;
        /// <summary>
        /// Set only when the stored shortcut is not the default one; HandleTemplatesLoaded uses it
        /// to find the baseline template once templates exist.
        /// </summary>
        private readonly string _initialShortcutTemplateName;
        /// <summary>
        /// Baseline template; it stays null until HandleTemplatesLoaded finds a descriptor whose
        /// AssociatedMediaDescriptorName matches the stored name.
        /// </summary>
        private ItemDescriptor<ITemplateViewModel> _initialTemplate;
        private readonly ILogger _logger;
        private readonly ILoggerService _loggerService;

        public ShortcutDefinitionViewModel(ViewsetEditorAdapter adapter, IDeviceManager deviceManager,
            IOwsEventAggregator eventAggregator, ILoggerService loggerService)
        {
            _backgroundWorker = new BackgroundWorker();

            Descriptors = new ObservableCollection<ItemDescriptor<ITemplateViewModel>>();

            Assertion.NotNull(adapter, () => adapter);
            Assertion.NotNull(deviceManager, () => deviceManager);
            Assertion.NotNull(eventAggregator, () => eventAggregator);
            Assertion.NotNull(loggerService, () => loggerService);

            _loggerService = loggerService;
            _logger = _loggerService.GetLogger(GetType());
            _adapter = adapter;
            _deviceManager = deviceManager;
            EventAggregator = eventAggregator;
            // The worker starts before devices and the stored shortcut are read, so templates may
            // arrive later; the template part of the baseline is therefore resolved in the
            // completion handler rather than here.
            _backgroundWorker.DoWork += HandleLoadTemplates;
            _backgroundWorker.RunWorkerCompleted += HandleTemplatesLoaded;
            _backgroundWorker.RunWorkerAsync();

            using (new DeviceManagerContext(_deviceManager))
            {
                // Keeps only devices that pass DeviceSupportsShortcut and implement
                // IDeviceModelWithVersion, wrapping each in a view model.
                DeviceViewModels =
                    new(_deviceManager.ExistingDeviceModels.Where(DeviceSupportsShortcut).OfType<IDeviceModelWithVersion>()
                            .Select(device => new DeviceViewModelWithVersion(loggerService, device)));
            }

            _logger.Info($"Loaded {DeviceViewModels.Count} devices.");
            // Handlers run on the UI thread, so DeviceViewModels is changed on the thread its
            // bindings use.
            EventAggregator.GetEvent<DeviceRegisteredEvent>().Subscribe(OnDeviceRegistered,
                OwsThreadOption.UIThread, true);
            EventAggregator.GetEvent<DeviceUnregisteredEvent>().Subscribe(OnDeviceUnregistered,
                OwsThreadOption.UIThread, true);
            ApplyShortcutCommand = new OwsUICommand(OnApplyShortcut, CanApplyShortcut);
            CancelShortcutCommand = new ActionCommand(OnCancel);
            DefineShortcutCommand = new ActionCommand(OnDefineShortcut);
            ResetShortcutCommand = new ActionCommand(OnResetShortcut);

            _shortcutDefinitionVisibility = false;
            // LoadShortcut may return null; `?.IsDefault == false` is false for null, so a null or
            // default shortcut leaves the baseline empty and the shortcut valid.
            var shortCut = _adapter.LoadShortcut();
            //If it's not the default shortcut get the initial definition.
            if (shortCut?.IsDefault == false)
            {
                _initialShortcutTemplateName = shortCut.TemplateLogicalName;
                _initialDeviceViewModel = DeviceViewModels.FirstOrDefault(d => d.Model.Uid == shortCut.DeviceUid);
                SelectedDeviceViewModel = _initialDeviceViewModel;

                // Only the device and the name are checked here; whether the template exists is
                // checked later in HandleTemplatesLoaded.
                if (_initialDeviceViewModel == null || _initialShortcutTemplateName == null)
                    IsShortcutInvalid = true;
            }
        }

        /// <summary>
        /// Returns true only for a non-null X-ray device that supports Standard scan mode,
        /// implements IDeviceModelWithVersion and has a supported media whose logical name equals
        /// the given string exactly.
        /// </summary>
        private static bool IsShortcutCompatibleDevice(object device)
        {
            if (device == null)
                return false;
            if (!((IDeviceModel)device).IsXRayDevice)
                return false;
            if (!((IDeviceModel)device).SupportsScanMode(ScanMode.Standard))
                return false;
            if (device is not IDeviceModelWithVersion)
                return false;

            IList<VelnoLin.Business.Model.Contracts.MediaBaseDescriptor.IMediaBaseDescriptorModel> media =
                ((IDeviceModel)device).GetSupportedMedia().ToList();

            return media.Select(supportedMedia => supportedMedia.LogicalName).Contains("XRay2D.Intraoral");
        }

        /// <summary>
        /// Setting both selections to null already drives IsModified to false through
        /// UpdateIsModified, because IsShortcutDefined becomes false; the stored shortcut is then
        /// reset through the adapter.
        /// </summary>
        private void OnResetShortcut()
        {
            SelectedDeviceViewModel = null;
            SelectedDescriptor = null;
            _initialTemplate = null;
            _initialDeviceViewModel = null;
            _adapter.ResetShortcut();
            IsModified = false;
        }

        /// <summary>
        /// Opens the definition panel and recomputes IsModified: true only when both selections are
        /// set and either the device differs from the baseline in both name and location, or the
        /// template name differs. Example: same device name at another location with the same
        /// template gives false.
        /// </summary>
        private void OnDefineShortcut(object parameter)
        {
            IsShortcutDefinitionVisible = true;
            IsModified = IsShortcutDefined && (SelectedDeviceViewModel?.Name != _initialDeviceViewModel?.Name &&
                                               SelectedDeviceViewModel?.Model.Location !=
                                               _initialDeviceViewModel?.Model.Location ||
                                               SelectedDescriptor?.Name != _initialTemplate?.Name);
        }

        public bool IsShortcutDefinitionVisible
        {
            get => _shortcutDefinitionVisibility;
            set => CompareSetRaiseProperty(ref _shortcutDefinitionVisibility, value);
        }

        public bool IsShortcutDefined => SelectedDeviceViewModel != null && SelectedDescriptor != null;

        public bool IsShortcutInvalid
        {
            get => _isShortcutInvalid;
            set => CompareSetRaiseProperty(ref _isShortcutInvalid, value);
        }

        /// <summary>
        /// Restores the baseline selections through their setters, which recompute IsModified, then
        /// hides the panel.
        /// </summary>
        private void OnCancel()
        {
            SelectedDeviceViewModel = _initialDeviceViewModel;
            SelectedDescriptor = _initialTemplate;
            IsShortcutDefinitionVisible = false;
        }

        /// <summary>
        /// IsModified's setter raises CanExecuteChanged, so Apply is enabled exactly while there is
        /// an unsaved change.
        /// </summary>
        private bool CanApplyShortcut() => IsModified;

        /// <summary>
        /// The invalid flag is cleared even when nothing was modified and no save happened.
        /// </summary>
        private void OnApplyShortcut()
        {
            if (IsModified)
                PerformSave();

            IsShortcutDefinitionVisible = false;
            IsShortcutInvalid = false;
        }

        public ICommand DefineShortcutCommand { get; }

        public ICommand ResetShortcutCommand { get; }

        public OwsUICommand ApplyShortcutCommand { get; }

        public ICommand CancelShortcutCommand { get; }

        /// <summary>
        /// Exceptions are logged rather than rethrown, so a faulty device model does not break
        /// event delivery.
        /// </summary>
        private void OnDeviceRegistered(IDeviceModel deviceToAdd)
        {
            try
            {
                if (DeviceSupportsShortcut(deviceToAdd))
                {
                    _logger.Info("OnDeviceRegistered added with name: " + deviceToAdd.Name + ", Location: " +
                                 deviceToAdd.Location);
                    var item = new DeviceViewModelWithVersion(_loggerService, deviceToAdd as IDeviceModelWithVersion);
                    DeviceViewModels.Add(item);
                }
                else
                {
                    _logger.Info("OnDeviceRegistered not supported with name: " + deviceToAdd.Name + ", Location: " +
                                 deviceToAdd.Location);
                }
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        /// <summary>
        /// Checks run in order and the first failing one logs and returns false: X-ray device,
        /// Standard scan mode, a media logical name containing "Intraoral",
        /// IDeviceModelWithVersion, and version Vf11Plus. A device with no media fails the third
        /// check, since All over an empty sequence is true. Example: a Vf11Plus device whose media
        /// names lack "Intraoral" is rejected there.
        /// </summary>
        private bool DeviceSupportsShortcut(IDeviceModel deviceToAdd)
        {
            if (!deviceToAdd.IsXRayDevice)
            {
                _logger.Info("DeviceSupportsShortcut (deviceToAdd.IsXRayDevice == false)");
                return false;
            }

            if (deviceToAdd.SupportsScanMode(ScanMode.Standard) == false)
            {
                _logger.Info("DeviceSupportsShortcut (deviceToAdd.SupportsScanMode(ScanMode.dostandard) == false)");
                return false;
            }

            var media = deviceToAdd.GetSupportedMedia();

            if (media.All(m => !m.LogicalName.Contains("Intraoral")))
            {
                _logger.Info(
                    "DeviceSupportsShortcut (media.All(m => !m.LogicalName.Contains(\"Intraoral\")))");
                return false;
            }

            if (deviceToAdd is not IDeviceModelWithVersion deviceModelWithVersion)
            {
                _logger.Info("DeviceSupportsShortcut (deviceModelWithVersion == null)");
                return false;
            }

            if (deviceModelWithVersion.VersionInfo.Version != DeviceVersion.Vf11Plus)
            {
                _logger.Info("DeviceSupportsShortcut (VersionInfo.Version)");
                return false;
            }

            return true;
        }

        /// <summary>
        /// The same filter runs first, so unsupported devices are never searched for. Matching is
        /// by reference to Model; if nothing matches, Remove(null) returns false and the list is
        /// unchanged.
        /// </summary>
        private void OnDeviceUnregistered(IDeviceModel deviceToRemove)
        {
            if (!DeviceSupportsShortcut(deviceToRemove))
                return;

            var itemToRemove = DeviceViewModels.FirstOrDefault(device => device.Model == deviceToRemove);
            DeviceViewModels.Remove(itemToRemove);
        }

        protected IOwsEventAggregator EventAggregator { get; }
        public ObservableCollection<DeviceViewModelWithVersion> DeviceViewModels { get; }

        public DeviceViewModelWithVersion SelectedDeviceViewModel
        {
            get => _selectedDeviceViewModel;
            set
            {
                // The callback runs UpdateIsModified after a change.
                CompareSetRaiseProperty(ref _selectedDeviceViewModel, value,
                    () => UpdateIsModified(), () => SelectedDeviceViewModel);
            }
        }

        public ObservableCollection<ItemDescriptor<ITemplateViewModel>> Descriptors { get; }

        /// <summary>
        /// Wraps each loaded template in an ItemDescriptor that reads its Name, Description and
        /// Icon properties. Loading is also marked as finished here.
        /// </summary>
        private void HandleTemplatesLoaded(object sender, RunWorkerCompletedEventArgs eventArgs)
        {
            IsDataLoading = false;
            Descriptors.AddRange(((IEnumerable<ITemplateViewModel>)eventArgs.Result).Select(item =>
                new ItemDescriptor<ITemplateViewModel>(item, null, "Name", "Description", "Icon")));

            if (_initialShortcutTemplateName == null)
                return;

            _initialTemplate = Descriptors.FirstOrDefault(d =>
                d.Item.AssociatedMediaDescriptorName == _initialShortcutTemplateName);

            // The shortcut is invalid if either half of the stored baseline could not be resolved.
            IsShortcutInvalid = _initialTemplate == null || _initialDeviceViewModel == null;
            // Selecting through the setter runs UpdateIsModified against the just-set baseline, so
            // IsModified stays false.
            SelectedDescriptor = _initialTemplate;
        }

        protected override void Dispose(bool disposing)
        {
            // Guards against repeated disposal, so handlers are detached only once.
            if (_isDisposed)
                return;

            _backgroundWorker.RunWorkerCompleted -= HandleTemplatesLoaded;
            _backgroundWorker.DoWork -= HandleLoadTemplates;

            _isDisposed = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs on the worker thread; the templates reach HandleTemplatesLoaded through
        /// eventArgs.Result.
        /// </summary>
        private void HandleLoadTemplates(object sender, DoWorkEventArgs eventArgs)
        {
            if (_backgroundWorker.CancellationPending)
            {
                eventArgs.Cancel = true;
                return;
            }

            IsDataLoading = true;
            eventArgs.Result = _adapter.LoadEditorTemplates();
        }

        public bool IsDataLoading { get; set; }

        /// <summary>
        /// Re-reads the stored shortcut; failures are logged and leave the current state as it is.
        /// </summary>
        public void Load()
        {
            try
            {
                PerformLoad();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// While templates are still loading, the worker is asked to cancel instead of saving;
        /// otherwise the choice is saved only when it is modified.
        /// </summary>
        public void SaveAndClose()
        {
            if (IsDataLoading)
            {
                if (_backgroundWorker.WorkerSupportsCancellation && !_backgroundWorker.CancellationPending)
                    _backgroundWorker.CancelAsync();
            }
            else if (IsModified)
            {
                PerformSave();
            }
        }

        public ItemDescriptor<ITemplateViewModel> SelectedDescriptor
        {
            get => _selectedDescriptor;
            set => CompareSetRaiseProperty(ref _selectedDescriptor, value,
                () => UpdateIsModified(), () => SelectedDescriptor);
        }

        /// <summary>
        /// True when both selections are set and any of device name, device location or template
        /// name differs from the baseline. Example: a baseline template named "A" and a selection
        /// "B" on the same device gives true. IsShortcutDefined is raised too, since it derives
        /// from the selections.
        /// </summary>
        private void UpdateIsModified()
        {
            IsModified = IsShortcutDefined && (SelectedDeviceViewModel?.Name != _initialDeviceViewModel?.Name ||
                                               SelectedDeviceViewModel?.Model.Location !=
                                               _initialDeviceViewModel?.Model.Location ||
                                               _selectedDescriptor?.Name != _initialTemplate?.Name);
            RaisePropertyChanged(nameof(IsShortcutDefined));
        }

        /// <summary>
        /// Both selections are dereferenced, so this must only run while IsShortcutDefined is true.
        /// The saved choice becomes the baseline for later comparisons.
        /// </summary>
        private void PerformSave()
        {
            _adapter.SaveShortcut(_selectedDescriptor.Item, SelectedDeviceViewModel.Model);
            _isModified = false;
            _initialTemplate = _selectedDescriptor;
            _initialDeviceViewModel = _selectedDeviceViewModel;
            _logger.Info($"Save Shortcut: {_selectedDescriptor.Item.AssociatedMediaDescriptorName} Device: " +
                         SelectedDeviceViewModel.Model.Uid);
            RaisePropertyChanged(nameof(IsModified));
        }

        /// <summary>
        /// A null config leaves the selections unchanged. A stored name or UID with no match sets
        /// that selection to null. IsModified is then forced to false through the field, bypassing
        /// the setter's comparison.
        /// </summary>
        private void PerformLoad()
        {
            var config = _adapter.LoadShortcut();
            if (config != null)
            {
                SelectedDescriptor = Descriptors.FirstOrDefault(d =>
                    d.Item.AssociatedMediaDescriptorName == config.TemplateLogicalName);
                SelectedDeviceViewModel = DeviceViewModels.FirstOrDefault(d => d.Model.Uid == config.DeviceUid);
            }

            _isModified = false;
            _logger.Info(
                $"Load Shortcut: {SelectedDescriptor?.Item?.AssociatedMediaDescriptorName} Device: {SelectedDeviceViewModel?.Model.Uid}");
            RaisePropertyChanged(nameof(IsModified));
        }

        public bool IsModified
        {
            get => _isModified;
            set
            {
                // An unchanged value returns early, so the command is re-evaluated and bindings
                // are notified only on a real change.
                if (value == _isModified)
                    return;
                _isModified = value;
                ApplyShortcutCommand?.RaiseCanExecuteChanged();
                RaisePropertyChanged();
            }
        }

        public bool CanClose() => true;
    }
}
