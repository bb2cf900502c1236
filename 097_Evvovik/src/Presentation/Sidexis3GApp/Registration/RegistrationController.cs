/*
 * Shows a registration dialog once the installation is more than two days old. The constructor
 * subscribes to the check-registration event, and Dispose removes that subscription. When the
 * event arrives, the handler checks the model's hint flag and installation date before calling
 * Show. Show locks user input and builds the view model and view inside the lock callback. The
 * view model gets the lock handle's Dispose, so the model side can release the lock.
 */
using System;

using VelnoLin.Fundamentals.Logging.Contracts;

using VelnoLin.Infrastructure.Core.Assertions;

using VelnoLin.Shell.Contracts.UserInput;

using VelnoLin.Tools.Extensions.Events.Contracts;

using static VelnoLin.Tools.Extensions.Registration.Contracts.RegistrationEvents;

using Evvovik.Business.Sidexis3GApp.Contracts.Registration;

using Evvovik.Presentation.Sidexis3GApp.Contracts.Registration;

namespace Evvovik.Presentation.Sidexis3GApp.Registration
{
    /// <summary>
    /// Implementation of the <see cref="IRegistrationController" /> interface.
    /// </summary>
    public class RegistrationController : IRegistrationController, IDisposable
    {
		#region Fields

        /// <summary>
        /// The registration model.
        /// </summary>
        private readonly IRegistrationModel _model;

        /// <summary>
        /// The 'ViewModel' corresponding to the 'Model'.
        /// </summary>
        private IRegistrationViewModel _viewModel;

        /// <summary>
        /// The UserInput controller to lock the UI.
        /// </summary>
        private readonly IUserInputController _userInputController;

        /// <summary>
        /// Holds the check-registration subscription from construction until Dispose.
        /// </summary>
        private readonly IOwsEventAggregator _eventAggregator;

        private readonly ILoggerService _loggerService;

        private readonly ILogger _logger;

        /// <summary>
        /// Set after the first Dispose, so a later call does not unsubscribe a second time.
        /// </summary>
        private bool _isDisposed;

        #endregion

        /// <summary>
        /// Only the model is checked by assertion. The logger service is used at once to create
        /// this class's logger.
        /// </summary>
        public RegistrationController(IRegistrationModel model, IUserInputController userInputController, IOwsEventAggregator eventAggregator, ILoggerService loggerService)
        {
            Assertion.NotNull(model, () => model);

            _model = model;

            _userInputController = userInputController;

            _eventAggregator = eventAggregator;

            _loggerService = loggerService;

            _logger = _loggerService.GetLogger(GetType());

            // Subscribes on the publisher-thread option, so the handler runs on the thread that
            // publishes the event.
            _eventAggregator.GetEvent<CheckRegistrationEvent>().Subscribe(OnCheckRegistration, OwsThreadOption.PublisherThread, true);

            _logger.DebugFormat("constructed successfully");
		}

        public void Show()
        {
            _userInputController.Lock((handle) =>
            {
                // A new view model is created on each Show and replaces the field. Passing
                // handle.Dispose lets it end the input lock.
                _viewModel = new RegistrationViewModel(_model, handle.Dispose, _loggerService);

                var view = new RegistrationView(_loggerService);

                view.ViewModel = _viewModel;

                view.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

                view.VerticalAlignment = System.Windows.VerticalAlignment.Center;

                return view;
            }, false, true);
        }

        /// <summary>
        /// The payload is ignored. The model alone decides whether to show the dialog.
        /// </summary>
        private void OnCheckRegistration(string payload)
        {
            if (!_model.ShowRegistrationHint)
            {
                return;
            }

            var installationDate = _model.InstallationDate;

            if (!installationDate.HasValue)
            {
                return;
            }

            var dt = _model.InstallationDate.Value;

            // If the install was 47 hours ago, the install time plus two days is one hour ahead,
            // so this returns. If it was 49 hours ago, it is past, so the dialog shows.
            if (dt.AddDays(2) >= DateTime.Now)
            {
                return;
            }

            Show();
        }

        /// <summary>
        /// Unsubscribes from the check-registration event and suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);

            GC.SuppressFinalize(this);
        }

        /// <summary> Disposes this instance.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            // Without this, the aggregator would keep calling OnCheckRegistration after disposal.
            _eventAggregator.GetEvent<CheckRegistrationEvent>().Unsubscribe(OnCheckRegistration);

            _isDisposed = true;
        }
    }
}
