using System;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools.Extensions;
using Evvovik.SystemHealth.Common;
using Evvovik.SystemHealth.ClientModule.Notifications;
using Evvovik.SystemHealth.Configuration;

namespace Evvovik.SystemHealth.ClientModule.ViewModels
{
  public class NotificationAnalysisTestViewModel : TestViewModelBase
  {
    private readonly NotificationMonitor _notificationMonitor;

    public NotificationAnalysisTestViewModel(ITestCoordinator testCoordinator, ILoggerService loggerService, NotificationMonitor notificationMonitor, IDialogService dialogService) : base(loggerService, testCoordinator, dialogService)
    {
      HeaderText = "Notification Performance";
      var systemHealthConfigurationSection = SystemHealthConfigurationSection.GetSystemHealthConfiguration();
      // The monitor is initialized from the configuration before it is stored, so the test run
      // always sees a configured monitor.
      notificationMonitor.Initialize(systemHealthConfigurationSection.NotificationMeasurements);
      _notificationMonitor = notificationMonitor;
    }

    protected override void RunTestImplementation()
    {
      // The measurement runs through the cancelable test path, so a cancelled run may end before
      // anything is logged.
      StartCancelableTests(GetNotificationMeasurement);
    }

    private async Task GetNotificationMeasurement()
    {
      // ConfigureAwait(false) lets the rest of this method run off the UI thread; only the logger
      // is used after the await.
      var performanceInfo = await NotificationMeasurement.GetDescription(_notificationMonitor.TestItem).ConfigureAwait(false);

      LoggerHelper.LogPerformanceInfo(Logger, performanceInfo);
    }
  }
}
