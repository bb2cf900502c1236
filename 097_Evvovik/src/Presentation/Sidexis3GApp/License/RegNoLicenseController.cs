using System;
using Evvovik.Business.Sidexis3GApp.Contracts.License;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Shell.Contracts.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using static VelnoLin.Tools.Extensions.License.Contracts.LicenseEvents;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts.UserInput;
using Evvovik.Presentation.Sidexis3GApp.Contracts.License;

namespace Evvovik.Presentation.Sidexis3GApp.License;

/// <summary>
/// The RegNoController implements the controller part of the regno license process.
/// </summary>
public class RegNoLicenseController : IRegNoLicenseController, IDisposable
{
    #region Fields

    /// <summary>
    /// An object to manage ui input, such as dialog windows. (RD)
    /// </summary>
    private readonly IUserInputController _userInputController;

    /// <summary>
    /// An object to manage events
    /// </summary>
    private readonly IOwsEventAggregator _eventAggregator;

    /// <summary>
    /// The model which knows the state of the regno license
    /// </summary>
    private readonly IRegNoLicenseModel _model;

    /// <summary>
    /// The ViewModel 
    /// </summary>
    private IRegNoLicenseViewModel _viewModel;

    /// <summary>
    /// A  logger service object
    /// </summary>
    private ILoggerService _loggerService;

    /// <summary>
    /// Indicates whether this instance has already been disposed.
    /// </summary>
    private bool _isDisposed;

    #endregion

    #region Ctor

    /// <summary>
    /// Initializes a new instance of the <see cref="RegNoLicenseController"/> class.
    /// </summary>
    /// <param name="userInputController">Optional RD3 specific user input controller instance.</param>
    /// <param name="eventAggregator">The event aggregator.</param>
    /// <param name="model">The model.</param>
    /// <param name="loggerService">A logger service.</param>
    public RegNoLicenseController(IUserInputController userInputController, IOwsEventAggregator eventAggregator, IRegNoLicenseModel model, ILoggerService loggerService)
    {
        // Only the model is asserted; the user input controller may be null (Show then does
        // nothing), while the event aggregator and logger are used without a check.
        Assertion.NotNull(model, () => model);

        _userInputController = userInputController;
        _model = model;
        _eventAggregator = eventAggregator;
        _loggerService = loggerService;

        // The subscription is made with the keep-alive flag, so this controller stays reachable
        // from the aggregator until Dispose unsubscribes it.
        _eventAggregator.GetEvent<CheckLicenseEvent>().Subscribe(OnCheckLicense, OwsThreadOption.PublisherThread, true);
    }

    #endregion Ctor

    #region Implementation: IRegNoLicenseController

    /// <summary>
    /// Shows the regno license dialog.
    /// </summary>
    public void Show()
    {
        // early out if there is no userinputcontroller
        if (_userInputController == null)
        {
            return;
        }

        // The handle passed in is what unlocks the UI; its Dispose is given to the view model as
        // the success path, and CloseSidexis as the cancel path.
        _userInputController.Lock(handle =>
        {
            // Each call to Show replaces the stored view model, so Confirm always acts on the most
            // recently shown dialog.
            _viewModel = new RegNoLicenseViewModel(_model, handle.Dispose, CloseSidexis);

            return new RegNoLicenseView(_loggerService)
            {
                ViewModel = _viewModel,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = System.Windows.VerticalAlignment.Stretch
            };
        }, false, true);
    }

    /// <summary>
    /// Calls the Confirm functionality.
    /// </summary>
    public void Confirm()
    {
        // early out if there is no viewmodel
        if (_viewModel == null)
        {
            // Confirm before any Show has created a view model does nothing.
            return;
        }

        // execute command of viewmodel
        _viewModel.CancelAndCloseCommand.Execute(null);
    }

    #endregion Implementation: IRegNoLicenseController

    #region Implementation: IDisposable

    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion Implementation: IDisposable

    #region Eventhandling

    /// <summary>
    /// Called when [check license].
    /// </summary>
    /// <param name="payload">The payload.</param>
    private void OnCheckLicense(string payload)
    {
        // Every CheckLicense event asks the model again, so a later event while registration is
        // still required shows the dialog again.
        if (_model.RegistrationRequired())
        {
            Show();
        }
    }

    #endregion Eventhandling

    #region Helper methods

    /// <summary>
    /// Close all Sidexis windows in 3G systems
    /// </summary>
    private void CloseSidexis()
    {
        // The payload is built with false; the application then closes through the shell's normal
        // close request instead of being shut down here.
        _eventAggregator.GetEvent<VelnoLin.Presentation.Shell.Contracts.Events.ShellEvents.AppCloseRequest>().Publish(new AppCloseEventPayload(false));
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    /// <param name="disposing">
    /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
    /// </param>
    private void Dispose(bool disposing)
    {
        // Repeated Dispose calls are ignored, so the unsubscribe runs at most once.
        if (_isDisposed)
        {
            return;
        }

        _isDisposed = true;

        // The disposing flag is not consulted; the unsubscribe runs on every first call.
        _eventAggregator.GetEvent<CheckLicenseEvent>().Unsubscribe(OnCheckLicense);
    }

    #endregion Helper methods
}
