using VelnoLin.Data.Notifications.Dto.V1.SystemHealth;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.SystemHealth.ClientModule.Properties;
using Evvovik.SystemHealth.ClientModule.RestClients;
using Evvovik.SystemHealth.Common.Converter;
using Evvovik.SystemHealth.Configuration;
using Evvovik.SystemHealth.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Events;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EnumSystemHealthState = Evvovik.Sidexis.Business.Common.Contracts.Events.EnumSystemHealthState;

namespace Evvovik.SystemHealth.ClientModule.Models
{
    /// <summary>
    /// Monitors the RAM and HDD load of the Installation and Server machines.
    /// </summary>
    /// <remarks>
    /// The Treatment client is monitored too but not by this application.
    /// </remarks>
    public class ClientSystemHealthMonitor : IDisposable
    {
        /// <summary>
        /// For handling notification events.
        /// </summary>
        private INotificationReceivingManager _notificationReceivingManager;

        /// <summary>
        /// For handling notification subscriptions.
        /// </summary>
        private NotificationSubscriptionResponse _subscriptionResponse;

        /// <summary>
        /// For handling presentation events.
        /// </summary>
        private readonly IOwsEventAggregator _eventAggregator;

        /// <summary>
        /// Logging infrastructure.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// The monitoring app split INST and SERV load but does not distinguish SERV and CLIENT.
        /// So it is assumed to have the Singledual feature to make sense on whether Client or Server load is shown its messages.
        /// </summary>
        private readonly Func<SystemHealthClient> _systemHealthClientFactory;

        /// <summary>
        /// Final assumption if user works in one machine or two.
        /// Solves the problem to tell between SERV and CLIENT.
        /// </summary>
        private bool _isAllInOne;

        /// <summary>
        /// Machine name of the Server.
        /// </summary>
        private string _serverMachineName;

        /// <summary>
        /// Used to resolve <see cref="ILogger"/> instances.
        /// </summary>
        private readonly ILoggerService _loggerService;

        /// <summary>
        /// Popup timeout in minutes
        /// </summary>
        private int _warningPopupTimeout;
        /// <summary>
        /// Initializes e new instance of type <see cref="ClientSystemHealthMonitor"/>
        /// </summary>
        public ClientSystemHealthMonitor(ILoggerService loggerService, INotificationReceivingManager notificationReceivingManager, IOwsEventAggregator eventAggregator, Func<SystemHealthClient> systemHealthClientFactory)
        {
            _loggerService = loggerService;
            _logger = loggerService.GetLogger(typeof(ClientSystemHealthMonitor));
            _notificationReceivingManager = notificationReceivingManager;
            _eventAggregator = eventAggregator;
            _systemHealthClientFactory = systemHealthClientFactory;
            // This default of 60 minutes applies until Start reads the configuration.
            _warningPopupTimeout = 60;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Clearing the response after unsubscribing makes repeated Dispose calls unsubscribe
            // only once. Dispose before Start has subscribed does nothing.
            if (_subscriptionResponse != null)
            {
                _notificationReceivingManager.UnsubscribeFromNotificationType(_subscriptionResponse);
                _subscriptionResponse = null;
            }
        }

        /// <summary>
        /// Starts the <see cref="NotificationSubscriptionResponse"/>
        /// </summary>
        public async void Start()
        {
            // Start is async void, so any exception thrown here would reach no caller. Every
            // failure, including a failed subscription or server query, is logged and no event is
            // published.
            try
            {
                // The configured popup timeout replaces the default only when both the monitor
                // section and its popup cycle element exist. The value is taken as it is, with no
                // range check.
                var configuration = SystemHealthConfigurationSection.GetSystemHealthConfiguration();
                if (configuration.SystemHealthMonitor != null && configuration.SystemHealthMonitor.Popupcycle != null)
                {
                    _warningPopupTimeout = configuration.SystemHealthMonitor.Popupcycle.TimeoutInMinutes;
                }

                // The subscription is made before the server information is read. Notifications
                // that arrive in between see _isAllInOne as false and _serverMachineName as null,
                // so they use the two-machine wording.
                _subscriptionResponse = await _notificationReceivingManager.SubscribeToNotificationTypeAsync(
                    new CategoryNotificationSubscriptionRequest<SystemHealthNotification>(NotificationContext.Production, (s, e) => OnSystemHealthNotificationReceived(s, e)), CancellationToken.None).ConfigureAwait(false);

                // Check information about Server
                var systemHealthClient = new SystemHealthClient(SystemHealthClient.GetConfiguration(), _loggerService);
                var serverSystemInformation = await systemHealthClient.GetServerSystemInformationAsync(CancellationToken.None).ConfigureAwait(false);
                // Remember the machine name. If it is not the same as Client is running on, there are two machines.
                _serverMachineName = serverSystemInformation.MachineName;

                // Check nature of one or two machine side by side.
                _isAllInOne = Environment.MachineName == serverSystemInformation.MachineName;

                // An empty list with the state Healthy is still published. Subscribers receive the
                // all-clear as well as warnings.
                var partitionMessages = new List<string>();
                // Monitor Client and Server load
                var healthState = EnumSystemHealthState.Green;

                // The source state Critical only raises the overall state to Warning, and only
                // while it is still Healthy. A Critical already set is never lowered.
                if (serverSystemInformation.RamUtilizationHealthState == Evvovik.SystemHealth.Contracts.EnumSystemHealthState.Yellow)
                {
                    if (healthState == EnumSystemHealthState.Green)
                    {
                        healthState = EnumSystemHealthState.Yellow;
                    }
                    partitionMessages.Add(Resources.RamUtilizationHigh);
                }
                // Dangerous is the top source level and maps to Critical. It is set without a
                // check because nothing ranks higher.
                if (serverSystemInformation.RamUtilizationHealthState == Evvovik.SystemHealth.Contracts.EnumSystemHealthState.Red)
                {
                    healthState = EnumSystemHealthState.Red;
                    partitionMessages.Add(Resources.RamUtilizationDangerous);
                }

                foreach (var partition in serverSystemInformation.Partitions)
                {
                    // The isClient parameter receives _isAllInOne, so true here picks the
                    // single-machine wording without a machine name.
                    CollectPartitionInfo(partition, partitionMessages, _isAllInOne, _serverMachineName, ref healthState);
                }

                // Define event args
                SystemHealthEventArgument eventArgs = new SystemHealthEventArgument(partitionMessages, healthState, _warningPopupTimeout);

                // The awaits before this use ConfigureAwait(false), so publishing may run on a
                // thread pool thread rather than the UI thread.
                await _eventAggregator.GetEvent<SystemHealthEvent>().PublishAsync(eventArgs, CancellationToken.None).ConfigureAwait(false);
            }

            catch (Exception exception)
            {
                _logger.Error(exception);
            }
        }

        /// <summary>
        /// Receives and signs up to system health notification, analyzes the coming notification data, builds a message and creates an event to push it to the user
        /// </summary>
        /// <param name="sender">The sender instance of the event</param>
        /// <param name="payload">The payload of the event</param>
        private void OnSystemHealthNotificationReceived(object sender, NotificationEventArgs<SystemHealthNotification, string> payload)
        {
            var healthState = EnumSystemHealthState.Green;
            var partitionMessages = new List<string>();

            // Each notification builds its state and messages from scratch. Nothing is carried
            // over from Start or from earlier notifications.
            foreach (var partition in payload.NotificationDto.Partitions)
            {
                SetWarningAndFillMessageBuffer(partition, partitionMessages, _isAllInOne, _serverMachineName, ref healthState);
            }

            // RAM is checked after the partitions here but before them in Start. The order does
            // not matter because the state only moves up: Healthy to Warning to Critical.
            if (payload.NotificationDto.RamState == VelnoLin.Data.Notifications.Dto.V1.SystemHealth.SystemHealthState.Yellow)
            {
                if (healthState == EnumSystemHealthState.Green)
                {
                    healthState = EnumSystemHealthState.Yellow;
                }
                partitionMessages.Add(Resources.RamUtilizationHigh);
            }

            if (payload.NotificationDto.RamState == VelnoLin.Data.Notifications.Dto.V1.SystemHealth.SystemHealthState.Red)
            {
                healthState = EnumSystemHealthState.Red;
                partitionMessages.Add(Resources.RamUtilizationDangerous);
            }

            SystemHealthEventArgument eventArgs = new SystemHealthEventArgument(partitionMessages, healthState, _warningPopupTimeout);
            // Unlike Start, this handler publishes synchronously and has no try/catch. Exceptions
            // from the handlers go back to the notification manager.
            _eventAggregator.GetEvent<SystemHealthEvent>().Publish(eventArgs);
        }

        /// <summary>
        /// Checks and collects info for system health notification
        /// </summary>
        /// <param name="partition">The partition to check</param>
        /// <param name="messages">The message buffer</param>
        /// <param name="isClient">Is it a client?</param>
        /// <param name="machineName">The machine name</param>
        /// <param name="healthState">The system health state</param>
        private static void CollectPartitionInfo(Evvovik.SystemHealth.Contracts.PartitionInfo partition, List<string> messages, bool isClient, string machineName, ref EnumSystemHealthState healthState)
        {
            // Only partitions that hold PData, SPData or the installation are looked at. Any other
            // drive is skipped whatever its free space.
            if (partition.IsUsedForPData || partition.IsUsedForSPData || partition.IsUsedForInstallation)
            {
                // A source Critical maps to Warning, and anything else that is not Healthy maps to
                // Critical. For example, a drive reporting Critical and another reporting
                // Dangerous give a final state of Critical with two messages.
                if (partition.FreeDiskSpaceHealthState != Evvovik.SystemHealth.Contracts.EnumSystemHealthState.Green)
                {
                    if (partition.FreeDiskSpaceHealthState == Evvovik.SystemHealth.Contracts.EnumSystemHealthState.Yellow)
                    {
                        messages.Add(FormatMessage(isClient, RestToNotificationConverter.ConvertToNotification(partition.FreeDiskSpaceHealthState), partition.Drive, machineName));
                        if (healthState == EnumSystemHealthState.Green)
                        {
                            healthState = EnumSystemHealthState.Yellow;
                        }
                    }
                    else
                    {
                        messages.Add(FormatMessage(isClient, RestToNotificationConverter.ConvertToNotification(partition.FreeDiskSpaceHealthState), partition.Drive, machineName));
                        healthState = EnumSystemHealthState.Red;
                    }
                }
            }
        }

        /// <summary>
        /// Checks and signs up for system health notification for clients
        /// </summary>
        /// <param name="partition">The partition to check</param>
        /// <param name="messages">The message buffer</param>
        /// <param name="isAllInOne">Is it an all in one system?</param>
        /// <param name="machineName">The machine name</param>
        /// <param name="healthState">The system health state</param>
        private static void SetWarningAndFillMessageBuffer(VelnoLin.Data.Notifications.Dto.V1.SystemHealth.PartitionInfo partition, List<string> messages, bool isAllInOne, string machineName, ref EnumSystemHealthState healthState)
        {
            if (partition.State != SystemHealthState.Green)
            {
                if (partition.State == SystemHealthState.Yellow)
                {
                    messages.Add(FormatMessage(isAllInOne, partition.State, partition.Drive, machineName));
                    if (healthState == EnumSystemHealthState.Green)
                    {
                        healthState = EnumSystemHealthState.Yellow;
                    }
                }
                else
                {
                    messages.Add(FormatMessage(isAllInOne, partition.State, partition.Drive, machineName));
                    healthState = EnumSystemHealthState.Red;
                }
            }
        }

        /// <summary>
        /// Formats a system health poup message constantly
        /// </summary>
        /// <param name="isAllInOne">Is it an all in one system?</param>
        /// <param name="state">The state</param>
        /// <param name="drive">The drive</param>
        /// <param name="machineName">The machine name</param>
        private static string FormatMessage(bool isAllInOne, SystemHealthState state, object drive, string machineName)
        {
            // Dangerous gives the "full" text, and any other state reaching here gives the "nearly
            // full" text. In two-machine setups the server name is added as a second format
            // argument, so the two-machine resources must take two placeholders.
            return isAllInOne
                ? state == SystemHealthState.Red ? string.Format(Resources.Drive_Full, drive) : string.Format(Resources.Drive_NearlyFull, drive)
                : state == SystemHealthState.Red ? string.Format(Resources.ServerDrive_Full, drive, machineName) : string.Format(Resources.ServerDrive_NearlyFull, drive, machineName);
        }
    }
}
