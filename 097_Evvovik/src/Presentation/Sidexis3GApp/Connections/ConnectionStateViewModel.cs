/*
 * Turns the states of two connections (the S4 server and notifications), a system health level and
 * its messages into values a status view can bind to: a cached icon brush, a multi-line status
 * text, a warning text and popup visibility flags. Setting either connection state, or calling
 * UpdateSystemHealth, first recomputes the brush and then raises change notifications, so bound
 * views read the new brush. A timer that is armed while the health state is Yellow later forces
 * the warning popup visible. When the user closes the warning, a flag is set that
 * ShouldUpdateWarningPopupState checks to decide whether Red updates may reopen it. Commands for
 * toggling visibility and for the abort button route clicks from the view into this state.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Fundamentals.UI.Controls.OpenDialog.Framework;
using VelnoLin.Tools.Commands;
using Evvovik.Sidexis.Business.Common.Contracts.Events;
using ConnectionState = VelnoLin.Business.Model.Contracts.Events.ConnectionState;
using Timer = System.Timers.Timer;

namespace Evvovik.Presentation.Sidexis3GApp.Connections
{
    public class ConnectionStateViewModel : ViewModelBase
    {
        private ConnectionState _s4ServerConnectionState;
        /// <summary>
        /// These strings are read from the resources once, when the instance is created, and
        /// ConnectionStateText picks from these six strings for its per-connection lines.
        /// </summary>
        private readonly string _s4ServerConnectedText = Evvovik.Sidexis3GApp.Resources.Properties.Resources.SidexisServer_Connected;
        private readonly string _s4ServerDisconnectedText = Evvovik.Sidexis3GApp.Resources.Properties.Resources.SidexisServer_Error;
        private readonly string _s4ServerConnectingText = Evvovik.Sidexis3GApp.Resources.Properties.Resources.SidexisServer_Connecting;
        private ConnectionState _notificationsConnectionState;
        private readonly string _notificationsConnectedText = Evvovik.Sidexis3GApp.Resources.Properties.Resources.Notifications_Connected;
        private readonly string _notificationsDisconnectedText = Evvovik.Sidexis3GApp.Resources.Properties.Resources.Notifications_Disconnected;
        private readonly string _notificationsConnectingText = Evvovik.Sidexis3GApp.Resources.Properties.Resources.Notifications_Connecting;
        private readonly ICommand _toggleNotificationVisibilityCommand;
        private readonly ICommand _toggleWarningVisibilityCommand;
        private readonly ICommand _onButtonClickCommand;
        /// <summary>
        /// Cached brush returned by ConnectionStateIcon. Only UpdateConnectionStateIcon refreshes
        /// it, so it stays null until the first state or health change.
        /// </summary>
        private System.Windows.Media.Brush _brush;
        /// <summary>
        /// Invoked by OnButtonClickCommand; until ConfigureAbortButton supplies an action, a click
        /// does nothing.
        /// </summary>
        private Action _onButtonClickAction = null;
        private string _abortButtonContent;
        private bool _isNotificationVisible;
        private bool _isWarningVisible;
        /// <summary>
        /// Set when the user hides the warning and cleared by a Yellow or default health update;
        /// while it is set, a Red state makes ShouldUpdateWarningPopupState return false.
        /// </summary>
        private bool _isWarningClosed;
        /// <summary>
        /// Replaced as a whole on each UpdateSystemHealth and appended to both ConnectionStateText
        /// and WarningText.
        /// </summary>
        private List<string> _systemHealthMessages;
        private EnumSystemHealthState _systemHealthState;
        /// <summary>
        /// Runs only while the health state stays Yellow, because it is started only on Yellow and
        /// stopped as soon as the state leaves Yellow. Since a System.Timers.Timer repeats by
        /// default, it sets IsWarningVisible again at each interval until then.
        /// </summary>
        private Timer _warningPopupTimer;

        public ConnectionStateViewModel()
        {
            // Both connections start as NotConnected, which ConnectionStateText reports as
            // disconnected for notifications and GetIconResourceName maps to no icon.
            _s4ServerConnectionState = ConnectionState.NotConnected;
            _notificationsConnectionState = ConnectionState.NotConnected;
            _toggleNotificationVisibilityCommand = new OwsCommand(HandleToggleNotificationVisibility);
            _toggleWarningVisibilityCommand = new OwsCommand(HandleToggleWarningVisibility);
            _onButtonClickCommand = new OwsCommand(OnButtonClicked);
            _systemHealthMessages = new List<string>();
            _systemHealthState = default(EnumSystemHealthState);
            // The interval is set only when the timer is started in UpdateSystemHealth.
            _warningPopupTimer = new Timer();
            _warningPopupTimer.Elapsed += WarningPopupTimer_Elapsed;
        }

        private void WarningPopupTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            IsWarningVisible = true;
        }

        public void ConfigureAbortButton(string content, Action action)
        {
            // The action is stored before the content changes, so the button already has its
            // handler when the view sees the new label.
            _onButtonClickAction = action;
            AbortButtonContent = content;
        }

        public string AbortButtonContent
        {
            get => _abortButtonContent;
            set
            {
                if (_abortButtonContent == value)
                    return;
                _abortButtonContent = value;
                OnPropertyChanged(nameof(AbortButtonContent));
            }
        }

        /// <summary>
        /// Returns the cached brush; reading it does not look up the resource.
        /// </summary>
        public System.Windows.Media.Brush ConnectionStateIcon => _brush;

        public ICommand ToggleNotificationVisibilityCommand => _toggleNotificationVisibilityCommand;

        public ICommand ToggleWarningVisibilityCommand => _toggleWarningVisibilityCommand;

        public ICommand OnButtonClickCommand => _onButtonClickCommand;

        public bool IsNotificationVisible
        {
            get => _isNotificationVisible;
            set
            {
                if (_isNotificationVisible == value)
                    return;
                _isNotificationVisible = value;
                OnPropertyChanged("IsNotificationVisible");
            }
        }

        public bool IsWarningVisible
        {
            get => _isWarningVisible;
            set
            {
                if (_isWarningVisible == value)
                    return;
                _isWarningVisible = value;
                OnPropertyChanged("IsWarningVisible");
            }
        }

        /// <summary>
        /// Setting an unchanged value raises nothing. A change refreshes the brush before notifying
        /// ConnectionStateIcon, so bindings read the updated cache, and then notifies
        /// ConnectionStateText.
        /// </summary>
        public ConnectionState S4ServerConnectionState
        {
            get => _s4ServerConnectionState;
            set
            {
                if (_s4ServerConnectionState == value)
                    return;
                _s4ServerConnectionState = value;
                UpdateConnectionStateIcon();
                OnPropertyChanged("ConnectionStateIcon");
                OnPropertyChanged(nameof(ConnectionStateText));
            }
        }

        /// <summary>
        /// Follows the same order as S4ServerConnectionState: refresh the brush, then raise the
        /// icon and text notifications.
        /// </summary>
        public ConnectionState NotificationsConnectionState
        {
            get => _notificationsConnectionState;
            set
            {
                if (_notificationsConnectionState == value)
                    return;
                _notificationsConnectionState = value;
                UpdateConnectionStateIcon();
                OnPropertyChanged("ConnectionStateIcon");
                OnPropertyChanged(nameof(ConnectionStateText));
            }
        }

        /// <summary>
        /// Builds one line per connection and then appends any health messages, joined with
        /// Environment.NewLine. Example: with the server in Error, notifications Reconnecting and
        /// one health message, the result has three lines: the server error text, the notifications
        /// connecting text, then the message.
        /// </summary>
        public string ConnectionStateText
        {
            get
            {
                var stateList = new List<string>();

                // Unlike the equality checks below, this tests the state against Connected with a
                // bitwise mask, so any value sharing those flag bits counts as connected. States
                // matching none of the three branches add no server line.
                if ((_s4ServerConnectionState & ConnectionState.Connected) != ConnectionState.NotConnected)
                    // add _s4ServerConnectedText if is Connected
                    stateList.Add(_s4ServerConnectedText);
                else if (_s4ServerConnectionState == ConnectionState.Error)
                    // add _s4ServerDisconnectedText if state is Error
                    stateList.Add(_s4ServerDisconnectedText);
                else if (_s4ServerConnectionState == ConnectionState.Reconnecting)
                    // add _s4ServerConnectingText if is Reconnecting
                    stateList.Add(_s4ServerConnectingText);

                // Connecting is reported as disconnected here, while Reconnecting gets the
                // connecting text.
                switch (_notificationsConnectionState)
                {
                    case ConnectionState.NotConnected:
                    case ConnectionState.Connecting:
                    case ConnectionState.Error:
                        stateList.Add(_notificationsDisconnectedText);
                        break;
                    case ConnectionState.Reconnecting:
                        stateList.Add(_notificationsConnectingText);
                        break;
                    case ConnectionState.Connected:
                        stateList.Add(_notificationsConnectedText);
                        break;
                }

                // Reached only when neither block added a line, that is, a server state with no
                // branch above and a notifications value outside the switch cases.
                if (stateList.Count == 0)
                {
                    if (_notificationsConnectionState != ConnectionState.Connected)
                        stateList.Add(_notificationsDisconnectedText);
                    else if (_s4ServerConnectionState != ConnectionState.Connected)
                        stateList.Add(_s4ServerDisconnectedText);
                }

                // Health messages follow the connection lines in the order they were received.
                stateList.AddRange(_systemHealthMessages);

                return string.Join(Environment.NewLine, stateList);
            }
        }

        public string NotificationsWarningText => Evvovik.Sidexis3GApp.Resources.Properties.Resources.Notifications_Warning;

        /// <summary>
        /// Holds only the health messages, so it is empty when the last update carried none.
        /// </summary>
        public string WarningText
        {
            get
            {
                var list = new List<string>();

                // always show system health messages
                list.AddRange(_systemHealthMessages);

                return string.Join(Environment.NewLine, list);
            }
        }

        /// <summary>
        /// Order matters here: the stop check reads the previous health state before it is
        /// overwritten, and the start check reads the new one afterwards.
        /// </summary>
        public void UpdateSystemHealth(EnumSystemHealthState healthState, IReadOnlyList<string> messages, int warningPopupTimeout)
        {
            // A Yellow or default state clears the user's closed flag so the warning can pop up
            // again; Red leaves the flag unchanged.
            if (healthState == EnumSystemHealthState.Yellow || healthState == default(EnumSystemHealthState))
                _isWarningClosed = false;

            // Leaving Yellow for any other state cancels a running popup countdown.
            if (_systemHealthState == EnumSystemHealthState.Yellow && _systemHealthState != healthState && _warningPopupTimer.Enabled)
                _warningPopupTimer.Stop();

            _systemHealthState = healthState;
            // The message list is replaced, not merged, so messages from earlier updates
            // disappear.
            _systemHealthMessages.Clear();
            _systemHealthMessages.AddRange(messages);
            // try to update system health state icons
            UpdateConnectionStateIcon();
            OnPropertyChanged(nameof(ConnectionStateIcon));
            OnPropertyChanged(nameof(ConnectionStateText));
            OnPropertyChanged(nameof(WarningText));

            // The timer starts only when it is not already running, so repeated Yellow updates
            // neither restart the countdown nor change its interval.
            if (_systemHealthState == EnumSystemHealthState.Yellow && !_warningPopupTimer.Enabled)
            {
                // Example: a timeout of 5 minutes gives 5 * 1000 * 60 = 300000 ms; Timer.Interval
                // rejects zero or negative values with an exception.
                _warningPopupTimer.Interval = warningPopupTimeout * 1000 * 60; // convert from minutes to milliseconds
                _warningPopupTimer.Start();
            }
        }

        protected void UpdateConnectionStateIcon()
        {
            var iconResourceName = GetIconResourceName();
            // A null resource name yields no brush. Otherwise the brush comes from the application
            // resources, and it stays null when there is no current Application, the key is
            // missing, or the resource is not a Brush.
            _brush = iconResourceName == null
                ? null
                : Application.Current?.TryFindResource(iconResourceName) as System.Windows.Media.Brush;
        }

        /// <summary>
        /// Checks in priority order: an Error on either connection wins, then Connecting on either,
        /// then both Connected. Example: with the server Connected and notifications Reconnecting,
        /// none of these match and the method returns null, so no icon is shown.
        /// </summary>
        protected string GetIconResourceName()
        {
            if (_s4ServerConnectionState == ConnectionState.Error ||
                _notificationsConnectionState == ConnectionState.Error)
                return "UIControls_IconNetworkConnectionError";

            if (_s4ServerConnectionState == ConnectionState.Connecting ||
                _notificationsConnectionState == ConnectionState.Connecting)
                return "UIControls_IconNetworkConnection";

            if (_s4ServerConnectionState == ConnectionState.Connected &&
                _notificationsConnectionState == ConnectionState.Connected)
            {
                // Even with both connections up, a Red or Yellow health state still shows the
                // error icon.
                if (_systemHealthState == EnumSystemHealthState.Red ||
                    _systemHealthState == EnumSystemHealthState.Yellow)
                    return "UIControls_IconNetworkConnectionError";
                return "UIControls_IconNetworkConnectionOk";
            }

            return null;
        }

        private void OnButtonClicked(object parameter)
        {
            _onButtonClickAction?.Invoke();
        }

        private void HandleToggleNotificationVisibility(object parameter)
        {
            // Toggle notification visibility
            IsNotificationVisible = !IsNotificationVisible;
        }

        /// <summary>
        /// This command only ever hides the warning.
        /// </summary>
        private void HandleToggleWarningVisibility(object parameter)
        {
            // Hide warning
            IsWarningVisible = false;
            // tell view not to popup on state updates
            _isWarningClosed = true;
        }

        /// <summary>
        /// Returns true when either connection is in Error or both are Connected; other
        /// combinations, such as one side Connecting, leave the popup unchanged.
        /// </summary>
        public bool ShouldUpdateConnectionPopupState()
        {
            // when a connection has failed, update popup state
            if (_s4ServerConnectionState == ConnectionState.Error ||
                _notificationsConnectionState == ConnectionState.Error)
                return true;

            // if all connections were successful, update popup state
            if (_s4ServerConnectionState == ConnectionState.Connected)
                return _notificationsConnectionState == ConnectionState.Connected;

            return false;
        }

        /// <summary>
        /// Returns true only when both connections are Connected, the same case in which
        /// ShouldUpdateConnectionPopupState also returns true.
        /// </summary>
        public bool IsConnectionPopupDisabled()
        {
            //If the connections are all established force the connection popup to close
            if ( _s4ServerConnectionState == ConnectionState.Connected )
                return _notificationsConnectionState == ConnectionState.Connected;

            return false;
        }

        /// <summary>
        /// Returns false only for Red after the user closed the warning. Yellow and all other
        /// states allow updates, and a Yellow update also clears the closed flag.
        /// </summary>
        public bool ShouldUpdateWarningPopupState()
        {
            // once the warning popup has been closed, do not update popup state
            if (_systemHealthState == EnumSystemHealthState.Red && _isWarningClosed)
                return false;

            return true;
        }
    }
}
