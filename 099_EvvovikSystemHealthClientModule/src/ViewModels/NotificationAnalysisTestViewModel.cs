/*
 * Runs a cancelable notification performance test. The constructor loads the notification
 * measurement settings from the system health configuration into the monitor. Each run shows one
 * result entry for the monitor's test item, awaits the measurement, logs it and completes that
 * entry.
 */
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
      notificationMonitor.Initialize(systemHealthConfigurationSection.NotificationMeasurements);
      _notificationMonitor = notificationMonitor;
    }

    protected override void RunTestImplementation()
    {
      StartCancelableTests(GetNotificationMeasurement);
    }

    private async Task GetNotificationMeasurement()
    {
      // The monitor measures its configured test item; the result replaces the "Initalizing" entry.
      var testItem = _notificationMonitor.TestItem;
      var testResultViewModel = new TestResultViewModel(NotificationMeasurement.GetDescription(testItem));
      // Clearing first leaves exactly one result entry per run, so repeated runs don't pile up
      // entries.
      PerformanceItems.Clear();
      PerformanceItems.Add(testResultViewModel);

      // ConfigureAwait(true) resumes on the captured context, which the view-model update after
      // this await relies on.
      var performanceInfo = await _notificationMonitor.MeasureFlowOfNotificationsAsync(testItem.MeasurementType, _analysisCts.Token).ConfigureAwait(true);

      LoggerHelper.LogPerformanceInfo(_logger, performanceInfo);
      // If the measurement throws or is canceled, this line isn't reached and the entry stays
      // unfinished.
      testResultViewModel.Finished(performanceInfo);
    }
  }
}
