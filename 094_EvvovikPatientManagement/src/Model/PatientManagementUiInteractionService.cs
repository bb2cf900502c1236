/*
 * Wraps actions started from the patient management UI so that their failures become a log entry
 * plus a message box, and asks for the administrator password before a patient is deleted or media
 * are moved. ExecuteProtectedAsync and ExecuteProtected run a delegate and pass any caught
 * exception to HandleException. HandleException picks a log level and a ShowException overload by
 * exception type and by whether a patient was given. Every ShowException overload ends in
 * ShowUserMessage, which forwards to the dialog service. The static converters turn missing
 * patient names, dates and card ids into bracketed placeholders for the shown texts.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Fundamentals.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.UI.Controls;
using OptionsControl = VelnoLin.Fundamentals.UI.Controls.OptionsControl;
using VelnoLin.Fundamentals.UI.Controls.Dialog;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Resources.Properties;
using VelnoLin.Tools.Extensions;
using Evvovik.PatientManagement.Contracts;
using Evvovik.PatientManagement.Resources.Properties;
using BasicResources = VelnoLin.Resources.Properties.BasicResources;
using DialogOption = VelnoLin.Fundamentals.UI.Controls.Dialog.Option;
using Environment = System.Environment;
using Option = VelnoLin.Shell.Contracts.Dialog.Option;

namespace Evvovik.PatientManagement.Model
{
    using Resources = Evvovik.PatientManagement.Resources.Properties.Resources;

    /// <summary>
    ///     Represents a service which executes actions about the UI ot the patient management module.
    /// </summary>
    public class PatientManagementUiInteractionService
    {
        /// <summary>
        /// Created in the constructor from the logger service for this instance's runtime type, and
        /// used only by HandleException.
        /// </summary>
        private readonly ILogger _logger;
        private readonly IDialogService _dialogService;
        /// <summary>
        /// Used only by CreateDeletionConfirmationMessage to count the patient's displayable media.
        /// </summary>
        private readonly IPatientManager _patientManager;
        /// <summary>
        /// Supplies the administrator user whose stored password is handed to the password dialog
        /// in both confirmation requests.
        /// </summary>
        private readonly IUserManager _userManager;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dialogService">A <see cref="IDialogService"/> which is used to show information, success messages.</param>
        /// <param name="patientManager">a patient Manager to fetch information about the patients.</param>
        /// <param name="userManager">a user manager to fetch information about the users.</param>
        /// <param name="loggerService">a logger service to log necessary information.</param>
        public PatientManagementUiInteractionService(
            IDialogService dialogService,
            IPatientManager patientManager,
            IUserManager userManager,
            ILoggerService loggerService)
        {
            _dialogService = dialogService;
            _userManager = userManager;
            _patientManager = patientManager;
            // GetType() returns the runtime type, so a derived class logs under its own type name.
            _logger = loggerService.GetLogger(GetType());
        }

        /// <summary>
        ///     Executes the given action with exception handling.
        /// </summary>
        /// <param name="action">A <see cref="Func{TTask}"/>. This can be async methods.</param>
        /// <param name="affectedPatient">A <see cref="IPatientModel"/>. can also be null.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> which can be used to cancel the operation.</param>
        public async Task ExecuteProtectedAsync(Func<CancellationToken, Task> action, IPatientModel affectedPatient, CancellationToken cancellationToken = default)
        {
            try
            {
                // The token is only passed on to the delegate; this method does not check it
                // itself, so cancellation depends on the action observing it.
                await action.Invoke(cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Cancellation, including TaskCanceledException, which derives from
                // OperationCanceledException, reaches the caller unchanged with no log entry and
                // no dialog.
                throw; //the OperationCanceledException is signaling intended cancellation, do not show it as an error
            }
            catch (Exception exception)
            {
                // Any other failure is absorbed here: after logging and showing a message, the
                // returned task completes normally, so awaiting it does not tell a caller whether
                // the action succeeded.
                HandleException(exception, affectedPatient);
            }
        }

        /// <summary>
        ///     Executes the given action with exception handling.
        /// </summary>
        /// <param name="action">A <see cref="Action">action</see>.</param>
        public void ExecuteProtected(Action action, IPatientModel affectedPatient)
        {
            // Unlike the async variant, there is no separate OperationCanceledException clause, so
            // a cancellation thrown by the action is logged as an error and shown like any other
            // failure.
            try
            {
                action();
            }
            catch (Exception exception)
            {
                HandleException(exception, affectedPatient);
            }
        }

        /// <summary>
        ///     Displays a message to the user.
        /// </summary>
        /// <param name="title">A title to be displayed on the message.</param>
        /// <param name="message">A text with information, warning or error message.</param>
        /// <param name="icon">Controls the icon impression of the message box.</param>
        public void ShowUserMessage(string title, string message, OptionsControl.OptionsIcon icon = OptionsControl.OptionsIcon.Information)
        {
            // An empty or whitespace title or message is replaced by the module's default title or
            // default text, and the icon is passed through unchanged.
            _dialogService.ShowUserMessage(title.IsNullOrWhiteSpace() ? Resources.DefaultMessageTitle : title, message.IsNullOrWhiteSpace() ? Resources.DefaultMessage : message, icon);
        }

        /// <summary>
        /// Display exception information on the <see cref="PatientManagementUiInteractionService"/>
        /// </summary>
        /// <param name="exception">a given <see cref="Exception"/></param>
        public void ShowException(Exception exception)
        {
            // The dialog shows only the exception's message inside the warning template, not its
            // type or stack trace.
            ShowUserMessage(Resources.WarningMessageTitle, string.Format(Resources.WarningMessageOnError, exception.Message), OptionsControl.OptionsIcon.Error);
        }

        /// <summary>
        /// Displays exception information about the <see cref="ImpedimentException"/>.
        /// </summary>
        /// <param name="exception">a given <see cref="ImpedimentException"/></param>
        /// <param name="affectedPatient">a given <see cref="IPatientModel"/>.</param>
        public void ShowException(ImpedimentException exception, IPatientModel affectedPatient)
        {
            string message;
            string title;
            // Only a single impediment is looked at; with more than one, or with none, the generic
            // error text is used.
            var impediment = exception.Impediments.Skip(1).Any() ? default : exception.Impediments.SingleOrDefault();

            // Skip(1).Any() is checked first because SingleOrDefault would throw for two or more
            // impediments; for example, two impediments give default here and fall to the generic
            // text below.
            if (impediment != null)
            {
                // Only PatientIsRegistered has its own text. Every branch uses the info title and
                // the warning icon, and the other cases put the exception message into the generic
                // error template.
                if (impediment.Equals(PatientManagementImpediments.PatientIsRegistered))
                {
                    title = Resources.InfoMessageTitle;
                    message = Resources.InfoMessagePatientCannotBeDeregisteredOnDeletion;
                }
                else
                {
                    message = string.Format(Resources.WarningMessageOnError, exception.Message);
                    title = Resources.InfoMessageTitle;
                }
            }
            else
            {
                message = string.Format(Resources.WarningMessageOnError, exception.Message);
                title = Resources.InfoMessageTitle;
            }

            ShowUserMessage(title, message, OptionsControl.OptionsIcon.Warning);
        }

        /// <summary>
        /// Display the warning information about the lock exception.
        /// </summary>
        /// <param name="exception">A given <see cref="LockException"/>.</param>
        /// <param name="affectedPatient">A given <see cref="IPatientModel"/> which is affected by the lock.</param>
        public void ShowException(LockException exception, IPatientModel affectedPatient)
        {
            // affectedPatient must not be null here, and HandleException calls this overload only
            // with a patient. Missing names and birth date become the unknown placeholder, and a
            // missing card id becomes the not-available placeholder.
            var message = string.Format(Resources.LockFailedInfoMessageNoExecutionDueToPatientBeingLocked,
                ConvertTextToUserInterfaceConformConditionalUnknownText(affectedPatient.LastName), ConvertTextToUserInterfaceConformConditionalUnknownText(affectedPatient.FirstName), ConvertDateTimeToUserInterfaceConformShortDate(affectedPatient.BirthDate), ConvertTextToUserInterfaceConformConditionalNotAvailableText(affectedPatient.CardId));

            // Client names are deduplicated, so three locks held by two stations list two names.
            // The singular label is used only when exactly one distinct name remains, and a null
            // lock list leaves locks null and skips this block.
            var locks = exception.BlockingLockInfos?.Select(blockingLockInfo => blockingLockInfo.ClientName).Distinct().ToArray();
            if (locks is { Length: > 0 })
            {
                message = $"{message}{Environment.NewLine}{Environment.NewLine}{(locks.Length == 1 ? Resources.Station : Resources.Stations)}: {string.Join(", ", locks)}";
            }

            // The retry hint is added when at least one blocking lock is Exclusive or
            // ExclusiveNoDistribute, and other levels add nothing. A null lock list yields false
            // through ?? false, and the hint template receives the newline as its argument.
            var inOrder = exception.BlockingLockInfos?.Select(blockingLockInfo => blockingLockInfo.Level).Any(lockLevel => lockLevel == LockLevel.Exclusive || lockLevel == LockLevel.ExclusiveNoDistribute) ?? false;
            if (inOrder)
            {
                message = $"{message}{string.Format(Resources.LockFailedInfoMessageInformOnRetry, Environment.NewLine)}";
            }

            ShowUserMessage(Resources.InfoMessageTitle, message, OptionsControl.OptionsIcon.Warning);
        }

        /// <summary>
        /// Returns whether or not the user wants to delete the patient.
        /// </summary>
        /// <param name="patient">A<see cref="IPatientModel"/> .</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/>.</param>
        public async Task<bool> RequestForDeletionConfirmationAsync(IPatientModel patient, CancellationToken cancellationToken = default)
        {
            // Starts false so that both the no-password path and any dialog result other than true
            // return false.
            var dialogResult = false;
            var yes = new Option(BasicResources.Yes, new Uri(@"pack://application:,,,/VelnoLin.Resources;component/Icons/IconApply.png"));
            var no = new Option(BasicResources.No, new Uri(@"pack://application:,,,/VelnoLin.Resources;component/Icons/IconCancel.png"));

            // Confirmation needs an administrator with a non-empty password. Without one, the user
            // only sees a not-authenticated error and the request returns false.
            var administratorUserModel = await _userManager.FetchAdministratorUserAsync(cancellationToken).ConfigureAwait(false);
            if (administratorUserModel != null && !administratorUserModel.Password.IsNullOrEmpty())
            {
                var passwordDialogResult = _dialogService.ShowPasswordDialog(new PasswordDialogData(BasicResources.DeletePatientPermanentTitle, CreateDeletionConfirmationMessage(patient), BasicResources.DeletePatientQuestion, BasicResources.PasswordDescription, yes, no, administratorUserModel.Password, BasicResources.PasswordDisplayModeHint));
                // Only an explicit true counts as confirmation; any other result leaves
                // dialogResult false.
                if (passwordDialogResult == true)
                {
                    dialogResult = true;
                }
            }
            else
            {
                _dialogService.ShowOptionsDialog(new OptionsDialogData(BasicResources.DeletePatientPermanentTitle, WidgetResources.PatientDeleteDialog_NotAuthenticated, new[] { new DialogOption(BasicResources.Ok, new Uri(@"pack://application:,,,/VelnoLin.Resources;component/Icons/IconApply.png")) }, OptionsControl.OptionsIcon.Error));
            }

            return dialogResult;
        }

        /// <summary>
        /// Returns whether or not the user wants to move media.
        /// </summary>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/>.</param>
        public async Task<bool> RequestForMoveMediaConfirmationAsync(CancellationToken cancellationToken = default)
        {
            var dialogResult = false;
            var next = new Option(BasicResources.Next, new Uri(@"pack://application:,,,/VelnoLin.Resources;component/Icons/IconNext.png"));
            var cancel = new Option(BasicResources.Cancel, new Uri(@"pack://application:,,,/VelnoLin.Resources;component/Icons/IconCancel.png"));

            // Same gate as the deletion request: no administrator, or an empty password, shows the
            // not-authenticated dialog and returns false.
            var administratorUserModel = await _userManager.FetchAdministratorUserAsync(cancellationToken).ConfigureAwait(false);
            if (administratorUserModel != null && !administratorUserModel.Password.IsNullOrEmpty())
            {
                var passwordDialogResult = _dialogService.ShowPasswordDialog(new PasswordDialogData(Resources.MoveMediaPasswordTitle, Resources.MoveMediaPasswordInfoMessage, Resources.MoveMediaPasswordQuestion, BasicResources.PasswordDescription, next, cancel, administratorUserModel.Password, BasicResources.PasswordDisplayModeHint));
                // Has the same effect as the if-block in the deletion request: anything but true
                // yields false.
                dialogResult = passwordDialogResult == true;
            }
            else
            {
                _dialogService.ShowOptionsDialog(new OptionsDialogData(Resources.MoveMediaPasswordTitle, WidgetResources.MoveMediaDialog_NotAuthenticated, new[] { new DialogOption(BasicResources.Ok, new Uri(@"pack://application:,,,/VelnoLin.Resources;component/Icons/IconApply.png")) }, OptionsControl.OptionsIcon.Error));
            }

            return dialogResult;
        }

        private void HandleException(Exception exception, IPatientModel affectedPatient)
        {
            switch (exception)
            {
                case LockException lockException:
                {
                    // Frame 0 is HandleException itself, so frame 1 is the frame directly above
                    // it, the protecting wrapper, not the method that threw. The null-conditionals
                    // keep logging working when the frame, method or type can't be resolved,
                    // leaving empty names in the text.
                    var method = new StackTrace().GetFrame(1)?.GetMethod();
                    var methodName = method?.Name;
                    var invokingClassName = method?.ReflectedType?.Name;
                    // Lock failures are logged as warnings, as are impediments, while every other
                    // exception is logged as an error.
                    _logger.Warn($"An exception occurred upon execution of the method {invokingClassName}.{methodName}.", lockException);

                    if (affectedPatient != null)
                    {
                        ShowException(lockException, affectedPatient);
                    }
                    else
                    {
                        // The cast selects the generic overload, which needs no patient, because
                        // the lock overload reads the patient's name, birth date and card id.
                        ShowException((Exception) lockException);
                    }

                    return;
                }
                case ImpedimentException impedimentException:
                {
                    var method = new StackTrace().GetFrame(1)?.GetMethod();
                    var methodName = method?.Name;
                    var invokingClassName = method?.ReflectedType?.Name;
                    _logger.Warn($"An impediment exception occurred upon execution of the method {invokingClassName}.{methodName}.", impedimentException);

                    if (affectedPatient != null)
                    {
                        ShowException(impedimentException, affectedPatient);
                    }
                    else
                    {
                        // Without a patient, the impediment is shown through the generic template,
                        // so PatientIsRegistered gets no special text on this path.
                        ShowException((Exception) impedimentException);
                    }

                    return;
                }
                default:
                {
                    var method = new StackTrace().GetFrame(1)?.GetMethod();
                    var methodName = method?.Name;
                    var invokingClassName = method?.ReflectedType?.Name;
                    _logger.Error($"An exception occurred upon execution of the method {invokingClassName}.{methodName}.", exception);

                    // Any exception type not matched above, including an
                    // OperationCanceledException from ExecuteProtected, is logged as an error and
                    // shown with the error icon.
                    ShowException(exception);
                    return;
                }
            }
        }

        private string CreateDeletionConfirmationMessage(IPatientModel patient)
        {
            string message;

            // Branch order matters: a missing card id is checked first, so a patient lacking both
            // card id and birth date gets the no-card-id template with the unknown placeholder for
            // the date.
            if (!patient.CardId.IsNotNullOrWhiteSpace())
            {
                message = string.Format(BasicResources.DeletePatientPermanentDescriptionWoCardId, ConvertTextToUserInterfaceConformConditionalUnknownText(patient.LastName), ConvertTextToUserInterfaceConformConditionalUnknownText(patient.FirstName), ConvertDateTimeToUserInterfaceConformShortDate(patient.BirthDate));
            }
            else if (patient.BirthDate == null)
            {
                message = string.Format(BasicResources.DeletePatientPermanentDescriptionWoBirthDate, ConvertTextToUserInterfaceConformConditionalUnknownText(patient.LastName), ConvertTextToUserInterfaceConformConditionalUnknownText(patient.FirstName), ConvertTextToUserInterfaceConformConditionalNotAvailableText(patient.CardId));
            }
            else
            {
                // The full template is used only when both card id and birth date are present.
                message = string.Format(BasicResources.DeletePatientPermanentDescription, ConvertTextToUserInterfaceConformConditionalUnknownText(patient.LastName), ConvertTextToUserInterfaceConformConditionalUnknownText(patient.FirstName), ConvertDateTimeToUserInterfaceConformShortDate(patient.BirthDate), ConvertTextToUserInterfaceConformConditionalNotAvailableText(patient.CardId));
            }

            // The count is appended as a separate paragraph only when it is positive. A count of 1
            // picks the singular medium warning, and a count of 3, for example, picks the plural
            // media warning with 3 formatted in.
            var mediaCount = _patientManager.GetPatientDisplayableMediaCount(patient, false);
            if (mediaCount > 0)
            {
                message = $"{message}{Environment.NewLine}{Environment.NewLine}{string.Format(mediaCount == 1 ? BasicResources.DeletePatientRemainingMediumWarning : BasicResources.DeletePatientRemainingMediaWarning, mediaCount)}";
            }

            return message;
        }

        private static string ConvertTextToUserInterfaceConformConditionalUnknownText(string text)
        {
            // ToLower follows the current culture, so the placeholder holds the lowercased
            // localized resource text.
            return ConvertTextToUserInterfaceConformConditionallyReplacedText(text, BasicResources.Unknown.ToLower());
        }

        private static string ConvertTextToUserInterfaceConformConditionallyReplacedText(string text, object replacementContent)
        {
            // Null or whitespace strings are replaced with the bracketed placeholder, for example
            // "<unknown>".
            if (string.IsNullOrWhiteSpace(text))
            {
                return $"<{replacementContent}>";
            }

            // Non-blank text is returned as is, without trimming.
            return text;
        }

        private static string ConvertDateTimeToUserInterfaceConformShortDate(DateTime? dateTime)
        {
            // A present date is formatted with the current culture's short date pattern, and null
            // gives the same lowercased unknown placeholder as the text converter.
            return dateTime?.ToShortDateString() ?? $"<{BasicResources.Unknown.ToLower()}>";
        }

        private static string ConvertTextToUserInterfaceConformConditionalNotAvailableText(string text)
        {
            // Used only for the card id, so a missing card id reads as not available rather than
            // unknown.
            return ConvertTextToUserInterfaceConformConditionallyReplacedText(text, BasicResources.NotAvailable.ToLower());
        }
    }
}
