using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Business.Tests;
using Evvovik.Business.HomeScreen;
using Evvovik.Business.HomeScreen.Contracts;
using Evvovik.Presentation.HomeScreen;
using Evvovik.Presentation.HomeScreen.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Xunit;

namespace Presentation.Tests
{
    /// <summary>
    /// The home screen's queues: reminders that are executed and sorted, open orders sorted by age.
    /// </summary>
    public class HomeScreenQueueTests
    {
        private sealed class ReminderModelStub : IReminderModel
        {
            public bool IsSidexisRestartRequired => false;
            public string Name => "Backup";
            public DateTime? LastExecutionDate { get; set; }
            public DateTime Date { get; set; } = DateTime.Today;
            public int Interval => 7;
            public string ExecutingProgram => "backup.exe";
            public bool AutomaticallySetToDone { get; set; }
            public Exception StartFailure { get; set; }
            public int SetToDoneCalls { get; private set; }

            public void SetToDone() => SetToDoneCalls++;

            public void ExecuteExternalProgram(Action postAction = null)
            {
                if (StartFailure != null)
                {
                    throw StartFailure;
                }

                postAction?.Invoke();
            }
        }

        private sealed class SenderStub : INotificationSender
        {
            public Guid ClientGuid { get; } = Guid.NewGuid();
            public List<object> Sent { get; } = new List<object>();
            public void Inform(object notification) => Sent.Add(notification);
        }

        private sealed class OrderStub : IOrderViewModel
        {
            public OrderStub(long ageTicks) => DeltaTimeTicks = ageTicks;
            public IOrderModel OrderModel => null;
            public long DeltaTimeTicks { get; }
            public bool CanBeProcessedByADevice => true;
            public void AcceptOrder() { }
            public void RefreshDeltaTime() { }
        }

        private sealed class LoggerServiceStub : ILoggerService
        {
            public List<string> Errors { get; } = new List<string>();
            public ILogger GetLogger(string name) => new ErrorLogger(Errors);
            public ILogger GetLogger(Type type) => new ErrorLogger(Errors);
            public ILogger GetLogger(string name, string repositoryKey) => new ErrorLogger(Errors);
            public ILogger GetLogger(Type type, string repositoryKey) => new ErrorLogger(Errors);
            public void EnableLogEncryption(IEnumerable<string> fileAppenders, string logEncryptionCertificate = null, IEnumerable<string> pinnedCertificateNames = null) { }
            public void ConfigureRepository(string key, string relativeFileName, int maxSizeRollBackups = 100, long maxFileSizeInByte = 5242880, bool appendToTrace = false, LogLevel minLevel = LogLevel.Debug) { }
            public string GetLoggerDefaultOutputDirectory() => string.Empty;
            public bool SetLoggerOutputDirectory(string appenderName, string outputDir) => false;
        }

        /// <summary>Keeps the messages of Error calls; drops everything else.</summary>
        private sealed class ErrorLogger : ILogger
        {
            private readonly List<string> _errors;
            public ErrorLogger(List<string> errors) => _errors = errors;
            public bool IsDebugEnabled => false;
            public bool IsErrorEnabled => true;
            public bool IsInfoEnabled => false;
            public bool IsWarnEnabled => false;
            public void Debug(object message, Exception exception) { }
            public void Debug(object message) { }
            public void DebugFormat(IFormatProvider provider, string format, params object[] args) { }
            public void DebugFormat(string format, object arg0, object arg1, object arg2) { }
            public void DebugFormat(string format, object arg0, object arg1) { }
            public void DebugFormat(string format, object arg0) { }
            public void DebugFormat(string format, params object[] args) { }
            public void Error(object message, Exception exception) => _errors.Add(message?.ToString());
            public void Error(object message) => _errors.Add(message?.ToString());
            public void ErrorFormat(IFormatProvider provider, string format, params object[] args) { }
            public void ErrorFormat(string format, object arg0, object arg1, object arg2) { }
            public void ErrorFormat(string format, object arg0, object arg1) { }
            public void ErrorFormat(string format, object arg0) { }
            public void ErrorFormat(string format, params object[] args) { }
            public void Info(object message, Exception exception) { }
            public void Info(object message) { }
            public void InfoFormat(IFormatProvider provider, string format, params object[] args) { }
            public void InfoFormat(string format, object arg0, object arg1, object arg2) { }
            public void InfoFormat(string format, object arg0, object arg1) { }
            public void InfoFormat(string format, object arg0) { }
            public void InfoFormat(string format, params object[] args) { }
            public void Warn(object message, Exception exception) { }
            public void Warn(object message) { }
            public void WarnFormat(IFormatProvider provider, string format, params object[] args) { }
            public void WarnFormat(string format, object arg0, object arg1, object arg2) { }
            public void WarnFormat(string format, object arg0, object arg1) { }
            public void WarnFormat(string format, object arg0) { }
            public void WarnFormat(string format, params object[] args) { }
        }

        [Fact]
        public void ExecutingAReminderThatCompletesItself_MarksItDone_AndTellsTheOtherClients()
        {
            var model = new ReminderModelStub { AutomaticallySetToDone = true };
            var sender = new SenderStub();
            IReminderViewModel reminder = new ReminderViewModel(model, new LoggerServiceStub(), sender);

            reminder.ExecuteExternalProgram();

            Assert.True(((ReminderViewModel)reminder).Done);
            Assert.Equal(1, model.SetToDoneCalls);
            Assert.Equal(DateTime.Today, model.LastExecutionDate);
            var notification = Assert.IsType<ReminderUpdatedNotification>(Assert.Single(sender.Sent));
            Assert.Equal(sender.ClientGuid, notification.ClientGuid);

            // Without auto-completion the program runs but the user confirms the reminder himself.
            var manual = new ReminderModelStub { AutomaticallySetToDone = false };
            var manualSender = new SenderStub();
            var manualReminder = new ReminderViewModel(manual, new LoggerServiceStub(), manualSender);
            manualReminder.ExecuteExternalProgram();
            Assert.False(manualReminder.Done);
            Assert.Equal(0, manual.SetToDoneCalls);
            Assert.Empty(manualSender.Sent);
        }

        [Fact]
        public void AProgramThatFailsToStart_IsLogged_AndLeavesTheReminderOpen()
        {
            var model = new ReminderModelStub { AutomaticallySetToDone = true, StartFailure = new InvalidOperationException("not found") };
            var loggerService = new LoggerServiceStub();
            var sender = new SenderStub();
            var reminder = new ReminderViewModel(model, loggerService, sender);

            reminder.ExecuteExternalProgram();

            Assert.Equal(new[] { "not found" }, loggerService.Errors);
            Assert.False(reminder.Done);
            Assert.Empty(sender.Sent);
        }

        [Fact]
        public void AnOrderThatCouldNotBeDeleted_CanBeDeletedAgain_AndAccepted()
        {
            var deleteCalls = 0;
            var accepted = 0;
            var messages = 0;
            var orderManager = ProxyFake<IOrderManager>.Create(("TryDeleteOrder", args => { deleteCalls++; return false; }));
            var processor = ProxyFake<IOrderProcessor>.Create(("ProcessOrderSafe", args => accepted++));
            var order = new OrderViewModel(ProxyFake<IOrderModel>.Create(), ProxyFake<IDeviceManager>.Create(), orderManager,
                ProxyFake<IMediaDescriptorNameResolver>.Create(), Task.Run(() => (IOwsEventAggregator)new OwsEventAggregator()).Result,
                ProxyFake<IConfirmMessageController>.Create(("Show", args => messages++)), () => processor);

            order.DeleteOrderCommand.Execute(null);

            Assert.Equal(1, messages);
            Assert.True(order.DeleteOrderCommand.CanExecute(null));
            order.DeleteOrderCommand.Execute(null);
            Assert.Equal(2, deleteCalls);
            order.AcceptOrder();
            Assert.Equal(1, accepted);
        }

        [Fact]
        public void RemindersSortByDate_AndOpenOrdersByAge()
        {
            ReminderViewModel ReminderOn(DateTime date) =>
                new ReminderViewModel(new ReminderModelStub { Date = date }, new LoggerServiceStub(), new SenderStub());

            var reminders = new List<IReminderViewModel>
            {
                ReminderOn(new DateTime(2026, 3, 2)), ReminderOn(new DateTime(2025, 12, 31)), ReminderOn(new DateTime(2026, 3, 1))
            };
            reminders.Sort();
            Assert.Equal(new[] { new DateTime(2025, 12, 31), new DateTime(2026, 3, 1), new DateTime(2026, 3, 2) },
                reminders.Select(r => ((ReminderViewModel)r).Model.Date));
            Assert.Equal(0, reminders[0].CompareTo(ReminderOn(new DateTime(2025, 12, 31))));

            var newest = new OrderStub(TimeSpan.FromMinutes(1).Ticks);
            var oldest = new OrderStub(TimeSpan.FromHours(3).Ticks);
            var orders = new List<object> { oldest, newest };
            orders.Sort(new OrderTimeCustomSortLogic().Compare);
            Assert.Equal(new object[] { newest, oldest }, orders);
            orders.Sort(new OrderTimeCustomSortLogic(ListSortDirection.Descending).Compare);
            Assert.Equal(new object[] { oldest, newest }, orders);
            // Rows that are no orders keep no defined place.
            Assert.Equal(0, new OrderTimeCustomSortLogic().Compare(newest, "no order"));
        }

        [Fact]
        public void ARefreshTriggeredWhileTheCallbackRuns_RunsTheCallbackAgain()
        {
            var running = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            var calls = 0;
            using (var throttle = new OrderRefreshThrottleHelper(() =>
            {
                if (Interlocked.Increment(ref calls) == 1)
                {
                    running.Set();
                    release.Wait();
                }
            }, TimeSpan.FromMilliseconds(50)))
            {
                throttle.Trigger();
                Assert.True(running.Wait(5000));
                throttle.Trigger();
                release.Set();

                Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref calls) == 2, 5000));
            }
        }
    }
}
