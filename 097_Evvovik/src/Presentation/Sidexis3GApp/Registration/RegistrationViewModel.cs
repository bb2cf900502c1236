namespace Evvovik.Presentation.Sidexis3GApp.Registration
{
    using System;
    using System.Diagnostics;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Presentation.Common;
    using VelnoLin.Presentation.Common.Commands;
    using VelnoLin.Presentation.Common.Contracts;
    using Evvovik.Business.Sidexis3GApp.Contracts.Registration;
    using Evvovik.Presentation.Sidexis3GApp.Contracts.Registration;

    /// <summary>
    /// Backs the device-registration prompt; both commands end by clearing the registration hint
    /// and closing the window.
    /// </summary>
    public class RegistrationViewModel : ViewModelBase, IRegistrationViewModel
    {
        private readonly IRegistrationModel _model;

        private readonly ILogger _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistrationViewModel"/> class.
        /// </summary>
        /// <param name="model"> The model </param>
        /// <param name="closeAction"> The window close action </param>
        /// <param name="loggerService"> The injected logger service. </param>
        public RegistrationViewModel(IRegistrationModel model, Action closeAction, ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(this.GetType());
            this._model = model;
            // The command parameter is the page address; the close action is captured here because
            // the view model cannot close its own window.
            this.RegisterNowCommand = new OwsUICommand(
                p => this.RegisterNow(closeAction, p),
                this.CanRegisterNow);
            this.RegisterCancelCommand = new OwsUICommand(
                p => this.RegisterCancel(closeAction),
                this.CanRegisterCancel);
            _logger.Debug("constructed successfully");
        }

        /// <summary>
        /// Gets the register now command.
        /// </summary>
        /// <value>The register now command.</value>
        public IOwsUICommand RegisterNowCommand { get; }

        /// <summary>
        /// Gets the register cancel command.
        /// </summary>
        /// <value>The register cancel command.</value>
        public IOwsUICommand RegisterCancelCommand { get; }

        /// <summary>
        /// Determines whether this instance can execute the RegisterNow command.
        /// </summary>
        /// <returns><c>true</c> if this instance can execute the RegisterNow command; otherwise, <c>false</c>.</returns>
        private bool CanRegisterNow()
        {
            // Always enabled; a missing address is handled inside the handler instead.
            return true;
        }

        /// <summary>
        /// Handles the RegisterNow command
        /// </summary>
        /// <param name="closeAction">The close action.</param>
        /// <param name="url">The url.</param>
        private void RegisterNow(Action closeAction, object url)
        {
            // An empty or missing parameter does nothing at all: the hint stays on and the prompt
            // stays open.
            if (url == null || string.IsNullOrEmpty(url.ToString()))
            {
                return;
            }

            // A failed browser start is only logged, so the hint is still cleared and the prompt
            // still closes below.
            try
            {
                Process.Start(url.ToString());
            }
            catch (Exception ex)
            {
                // open in BrowserModule could fail when there are no default browser defined.
                _logger.Warn("RegisterNow fails with Exception - maybe default browser is not set.", ex);
            }

            // The hint is cleared before closing, so whatever runs on close already sees it turned
            // off.
            this._model.ShowRegistrationHint = false;
            closeAction();
            _logger.Info("Device Registration - Register now triggered.");
        }

        /// <summary>
        /// Determines whether this instance can execute the RegisterCancel command.
        /// </summary>
        /// <returns><c>true</c> if this instance can execute the RegisterCancel command; otherwise, <c>false</c>.</returns>
        private bool CanRegisterCancel()
        {
            return true;
        }

        /// <summary>
        /// Handles the RegisterCancel command
        /// </summary>
        /// <param name="closeAction">The close action.</param>
        private void RegisterCancel(Action closeAction)
        {
            // Dismissing clears the hint just like registering, so the prompt is not shown again
            // either way.
            this._model.ShowRegistrationHint = false;
            closeAction();
            _logger.Info("Device Registration - Registration canceled");
        }
    }
}
