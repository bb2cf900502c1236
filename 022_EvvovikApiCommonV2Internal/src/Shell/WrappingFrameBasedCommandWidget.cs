/*
 * Wraps a plugin widget described by a FrameBasedWidgetConfiguration as a shell command widget
 * that acts on the current media frame. The public constructor picks the configuration whose
 * WidgetType is TWidget and creates one widget instance. CanExecuteCommand refuses while others
 * hold LocalMachine or Machine locks on any media in the frame. Otherwise it asks the plugin and
 * arms a one-shot timer that refreshes the command on the UI dispatcher. ExecuteCommand takes
 * LocalMachine locks on the frame's media and runs the plugin. If the plugin leaves a disposable,
 * it is wrapped in a WeakLockReleaser, which a periodic timer releases and removes once it is no
 * longer alive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Api.Common.V2.Internal.MediaFrame;
using Evvovik.Api.Common.V2.Internal.Widgets;
using Evvovik.Api.Common.V2.Shell;
using Timer = System.Threading.Timer;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Api.Common.V2.Widgets;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.CommandWidgets;

namespace Evvovik.Api.Common.V2.Internal.Shell
{
    internal sealed class WrappingFrameBasedCommandWidget<TWidget>
        : CommandWidgetModelBase<IMediaFrameModel>
        , IDisposable
    {
        /// <summary>
        /// The clean-up timer runs with this period and first fires immediately, because its due
        /// time is 0.
        /// </summary>
        private const int LOCK_CLEAN_UP_PERIOD_IN_MILLISECONDS = 5000;

        /// <summary>
        /// Access is guarded by _lock because the list is written by command execution and read by
        /// timer callbacks on thread-pool threads.
        /// </summary>
        private readonly List<WeakLockReleaser> _weakLockReleasers = new List<WeakLockReleaser>();
        private readonly object _lock = new object();

        private readonly ILogger _logger;
        private readonly LoadedMediaFrameFactory _loadedMediaFrameFactory;
        private readonly ILocker _locker;
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly UserInputController _userInputController;

        private readonly WidgetCategoryModel _widgetCategoryModel;

        private readonly FrameBasedWidgetConfiguration _widgetConfiguration;

        /// <summary>
        /// This is created once per wrapper by WidgetFactory and passed to every CanExecute and
        /// Execute call. Any state the plugin keeps in it lasts for this wrapper's lifetime.
        /// </summary>
        private readonly object _widget;

        /// <summary>
        /// The timer is created stopped, with infinite due time and period. CanExecuteCommand arms
        /// it as a one-shot timer.
        /// </summary>
        private readonly Timer _updateWidgetStateTimer;
        private readonly Timer _widgetLocksCleanUpTimer;
        private bool _isDisposed;

        public WrappingFrameBasedCommandWidget(LoadedMediaFrameFactory loadedMediaFrameFactory,
                                               ILocker locker,
                                               IUIDispatcherContext dispatcherContext,
                                               IUserInputController userInputController,
                                               WidgetCategoryModel widgetCategoryModel,
                                               WidgetConfigurationPool widgetConfigurationPool)
            : this(loadedMediaFrameFactory,
                   locker,
                   dispatcherContext,
                   userInputController,
                   widgetCategoryModel,
                   GetWidgetConfig(widgetConfigurationPool))
        {
        }

        private WrappingFrameBasedCommandWidget(LoadedMediaFrameFactory loadedMediaFrameFactory,
                                                ILocker locker,
                                                IUIDispatcherContext dispatcherContext,
                                                IUserInputController userInputController,
                                                WidgetCategoryModel widgetCategoryModel,
                                                FrameBasedWidgetConfiguration widgetConfiguration)
            : base(widgetConfiguration.Id, widgetCategoryModel)
        {
            _logger = LoggerService.GetInstance().GetLogger($"WrappingFrameBasedCommandWidget V2"); ;
            _loadedMediaFrameFactory = loadedMediaFrameFactory;
            _locker = locker;
            _dispatcherContext = dispatcherContext;
            // The cast throws InvalidCastException for any IUserInputController that is not a
            // UserInputController.
            _userInputController = (UserInputController)userInputController;
            _widgetCategoryModel = widgetCategoryModel;
            _widgetConfiguration = widgetConfiguration;
            _widget = _widgetConfiguration.WidgetFactory.Invoke();

            _widgetLocksCleanUpTimer = new Timer(PerformLockCleanUp, null, 0, LOCK_CLEAN_UP_PERIOD_IN_MILLISECONDS);

            _updateWidgetStateTimer = new Timer(UpdateTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// The finalizer only marks the object as disposed. Timers are disposed and locks cleaned
        /// up only on an explicit Dispose.
        /// </summary>
        ~WrappingFrameBasedCommandWidget()
        {
            Dispose(false);
        }

        #region Implementation of ICommandWidgetModel

        public override IWidgetModel<IMediaFrameModel> Clone()
        {
            // The private constructor invokes WidgetFactory again. The clone therefore shares the
            // dependencies and configuration but gets its own widget instance, its own timers and
            // its own releaser list.
            return new WrappingFrameBasedCommandWidget<TWidget>(_loadedMediaFrameFactory,
                                                                _locker,
                                                                _dispatcherContext,
                                                                _userInputController,
                                                                _widgetCategoryModel,
                                                                _widgetConfiguration);
        }

        #endregion // Implementation of ICommandWidgetModel

        #region Implementation of IDisposable

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion // Implementation of IDisposable

        #region Overridden methods of CommandWidgetModelBase<IMediaFrameModel>

        protected override bool CanExecuteCommand()
        {
            // Without a frame context there is nothing to evaluate or lock, so the command stays
            // disabled and no requery is scheduled.
            if (Context == null)
            {
                return false;
            }

            // As widgets are evaluating data hits, we must check if the guids are locked by this machine
            var activeLocks = GetGuidsToLock(Context).Any(guid => TryGetWriteLockHeldByOthers(_locker, guid) != null);

            // A single locked GUID anywhere in the frame tree disables the command before the
            // plugin is consulted. In that case the requery timer is not re-armed.
            if (activeLocks)
            {
                return false;
            }

            var response = _widgetConfiguration.CanExecute(_widget, _loadedMediaFrameFactory.ToApi(Context));

            // Maps the plugin's requested requery interval to a timer due time. Never becomes an
            // infinite due time, which leaves the timer stopped, and any unlisted value falls back
            // to 10 seconds. For example, FiveSeconds fires the timer once after 5 s, and its
            // callback refreshes the command so the plugin is asked again.
            var timeSpan = response.RequeryTimeSpan == RequeryTimeSpan.Never ? Timeout.InfiniteTimeSpan :
                           response.RequeryTimeSpan == RequeryTimeSpan.OneSecond   ? TimeSpan.FromSeconds(1) :
                           response.RequeryTimeSpan == RequeryTimeSpan.TwoSeconds   ? TimeSpan.FromSeconds(2) :
                           response.RequeryTimeSpan == RequeryTimeSpan.FiveSeconds  ? TimeSpan.FromSeconds(5) :
                           response.RequeryTimeSpan == RequeryTimeSpan.TenSeconds ? TimeSpan.FromSeconds(10) :
                           response.RequeryTimeSpan == RequeryTimeSpan.ThirtySeconds  ? TimeSpan.FromSeconds(30) :
                           response.RequeryTimeSpan == RequeryTimeSpan.OneMinute  ? TimeSpan.FromSeconds(60) :
                           TimeSpan.FromSeconds(10);

            // The period is infinite, so each evaluation fires the timer at most once, and a new
            // evaluation replaces any pending due time.
            _updateWidgetStateTimer.Change(timeSpan, Timeout.InfiniteTimeSpan);

            return response.CanExecute;
        }

        protected override void ExecuteCommand()
        {
            try
            {
                // A LockException is shown to the user along with its validation state and
                // blocking locks. Any other exception is only logged, so a failing plugin never
                // propagates out of the command.
                PerformLockedExecution();
            }
            catch (VelnoLin.Business.Model.Contracts.Locking.LockException lockException)
            {
                _logger.Error($"Exception while executing widget of type {typeof(TWidget).Name}", lockException);
                _userInputController.ShowMessage(
                    BasicResources.InfoMessageTitle,
                    LockerDefinitions.CreateLockFailedMessage(lockException.LockerValidationState, lockException.BlockingLockInfos));
            }
            catch (Exception exception)
            {
                _logger.Error($"Exception while executing widget of type {typeof(TWidget).Name}", exception);
            }
        }

        #endregion // Overridden methods of CommandWidgetModelBase<IMediaFrameModel>

        /// <summary>
        /// Single throws if the pool has no FrameBasedWidgetConfiguration for TWidget, or more than
        /// one, so the public constructor fails unless exactly one is registered.
        /// </summary>
        private static FrameBasedWidgetConfiguration GetWidgetConfig(WidgetConfigurationPool widgetConfigurationPool)
        {
            return widgetConfigurationPool.Configurations
                                          .OfType<FrameBasedWidgetConfiguration>()
                                          .Single(frameBasedWidgetConfiguration => frameBasedWidgetConfiguration.WidgetType == typeof(TWidget));
        }

        /// <summary>
        /// Collects the GUIDs of the effective root and all its children, then removes duplicates
        /// and Guid.Empty. The same list drives both the lock check and the locks taken on
        /// execution.
        /// </summary>
        private static IList<Guid> GetGuidsToLock(IMediaFrameModel frame)
        {
            return GetEffectiveRoot(frame)
                .GetSelfAndAllChildrenModels()
                .Select(model => model.Guid)
                .Distinct()
                .Where(guid => guid != Guid.Empty)
                .ToList();
        }

        /// <summary>
        /// If the frame's media root has a parent whose descriptor logical name is "FF.Scan", that
        /// parent becomes the root. Lock checks and locks then cover the parent and all its
        /// children. A root without a parent compares null with the string, so it stays the root.
        /// </summary>
        private static IMediaBaseModel GetEffectiveRoot(IMediaFrameModel frame)
        {
            // Beschreibung: Ausnahme für den FF.Scan die dazu führt das man die FF.Image nicht mehr bearbeiten könnte

            if (frame.MediaRoot.ParentNode?.MediaDescriptor.LogicalName == "FF.Scan")
            {
                return frame.MediaRoot.ParentNode;
            }

            return frame.MediaRoot;
        }

        /// <summary>
        /// Queries one GUID for locks owned by others and returns the first at LocalMachine or
        /// Machine level. Locks at other levels, such as InProcess, do not block, and Guid.Empty
        /// returns null without a query.
        /// </summary>
        private static ILockInfo TryGetWriteLockHeldByOthers(ILocker locker, Guid guid)
        {
            if (guid != Guid.Empty)
            {
                var lockInfos = locker.GetHeldLocks(new List<Guid> { guid }, LockOwnerScope.OthersOnly);

                // If there is no matching lock held, the return value will be null.
                return lockInfos.FirstOrDefault(lockInfo => lockInfo.Level == LockLevel.LocalMachine || lockInfo.Level == LockLevel.Machine);
            }

            return null;
        }

        private void UpdateTimerCallback(object state)
        {
            // The timer is stopped first so it cannot fire again while the refresh is pending. The
            // refresh is marshalled to the UI dispatcher because timer callbacks arrive on
            // thread-pool threads.
            _updateWidgetStateTimer.Change(Timeout.Infinite, Timeout.Infinite);
            _dispatcherContext.Invoke(() => UpdateWidgetCommand());
        }

        private void PerformLockedExecution()
        {
            if (Context == null)
            {
                return;
            }

            var guids = GetGuidsToLock(Context);

            // Every GUID in the tree is requested at LocalMachine level before the plugin runs. A
            // LockException thrown while acquiring reaches the handler in ExecuteCommand, and in
            // that case the plugin is not executed.
            var guidLockLevelMap = guids.ToDictionary(guid => guid, guid => LockLevel.LocalMachine);

            _locker.AcquireOrEscalateLocks(guidLockLevelMap);

            // Enter the DisposableLock to collect potential IDisposable widgets.
            // If there are disposables we escalate the locks and let the widget do its thing.
            _userInputController.EnterDisposableLock();
            // The finally block pairs EnterDisposableLock with ExitDisposableLock, so the
            // collecting state is left even when Execute throws.
            try
            {
                _widgetConfiguration.Execute(_widget, _loadedMediaFrameFactory.ToApi(Context));

                // After widget logic execution, try to retreive the disposable.
                IDisposable disposable = _userInputController.TryPopDisposableForWidgetById(_widgetConfiguration.Id);

                if (disposable != null)
                {
                    lock (_lock)
                    {
                        // The releaser receives the locker, the disposable and the same GUIDs
                        // mapped to InProcess level. It stays in the list until a clean-up pass
                        // finds it no longer alive.
                        _weakLockReleasers.Add(new WeakLockReleaser(_locker, disposable, guids.ToDictionary(guid => guid, guid => LockLevel.InProcess)));
                    }
                }
            }
            finally
            {
                _userInputController.ExitDisposableLock();
            }
        }

        private void PerformLockCleanUp(object state)
        {
            try
            {
                lock (_lock)
                {
                    // The loop iterates a copy because entries are removed from the list inside
                    // it.
                    foreach (WeakLockReleaser weakLockReleaser in _weakLockReleasers.ToList())
                    {
                        if (!weakLockReleaser.IsAlive)
                        {
                            try
                            {
                                // Only releasers that report themselves not alive are released,
                                // removed and disposed. If Release throws, the error is logged,
                                // the releaser stays in the list for the next tick, and the loop
                                // continues.
                                weakLockReleaser.Release();
                                _weakLockReleasers.Remove(weakLockReleaser);
                                weakLockReleaser.Dispose();
                            }
                            catch (Exception exception)
                            {
                                _logger.Error($"Exception while executing clean-up locks of widget of type {typeof(TWidget).Name}", exception);
                            }
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // Cancelling the abort lets the callback return normally. Every other exception is
                // swallowed, so this method never throws out of a timer callback or out of
                // Dispose.
                Thread.ResetAbort();
            }
            catch (Exception)
            {
                // Do nothing
            }
        }

        private void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            if (disposing)
            {
                // Both timers are disposed before the final pass so no new timer callbacks are
                // queued. That pass still releases only releasers that are no longer alive.
                _updateWidgetStateTimer.Dispose();

                _widgetLocksCleanUpTimer.Dispose();
                PerformLockCleanUp(null);
            }

            // The flag is set on both paths, so repeated Dispose calls return at once.
            _isDisposed = true;
        }
    }
}
