/*
 * View model for a registration number prompt. The user types a number, and OK or Enter is enabled
 * only when it parses as a long above zero that the model's CheckAccess accepts. A valid number is
 * saved through the model before the close action runs, while the cancel command just invokes the
 * cancel action. Validation runs again at commit time, and the commit throws if it fails.
 */
using System.IO;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.Sidexis3GApp.Contracts.License;
using Evvovik.Presentation.Sidexis3GApp.Contracts.License;

namespace Evvovik.Presentation.Sidexis3GApp.License
{
    public class RegNoLicenseViewModel : ViewModelBase, IRegNoLicenseViewModel
    {
        private readonly System.Action _cancelAction;
        private readonly System.Action _closeAction;
        private readonly IRegNoLicenseModel _model;
        private string _registrationNumber;
        private IOwsUICommand _enterCommand;

        public RegNoLicenseViewModel(IRegNoLicenseModel model, System.Action closeAction, System.Action cancelAction)
        {
            Assertion.NotNull(model, () => model);
            Assertion.NotNull(closeAction, () => closeAction);

            _model = model;
            _closeAction = closeAction;
            _cancelAction = cancelAction;

            OkCommand = new OwsUICommand(p => FinishWithOk(closeAction), p => CanFinishWithOk());
            CancelAndCloseCommand = new OwsUICommand(p => FinishWithCancelAndShutdown(cancelAction),
                p => CanFinishWithCancelAndShutdown());
        }

        /// <summary>
        /// Created on first access and cached, so bindings always receive the same command
        /// instance.
        /// </summary>
        public IOwsUICommand EnterCommand => _enterCommand ?? (_enterCommand = new OwsUICommand(OnKeyEnter));
        public IOwsUICommand OkCommand { get; }
        public IOwsUICommand CancelAndCloseCommand { get; }

        public string RegistrationNumber
        {
            get => _registrationNumber;
            set => CompareSetRaiseProperty(ref _registrationNumber, value, () => RegistrationNumber);
        }

        private void OnKeyEnter()
        {
            if (CanFinishWithOk())
            {
                FinishWithOk(_closeAction);
            }

            _cancelAction();
        }

        /// <summary>
        /// Returns 0 as the invalid marker: text that doesn't parse, such as "12a", or a number the
        /// model rejects, yields 0. A parsed negative number passes through if CheckAccess allows
        /// it, and CanFinishWithOk then rejects it through its greater-than-zero test.
        /// </summary>
        private long GetValidatedRegistrationNumber(string registrationNumber)
        {
            if (!long.TryParse(registrationNumber, out var value))
            {
                return 0;
            }

            if (!_model.CheckAccess(value))
            {
                return 0;
            }

            return value;
        }

        private bool CanFinishWithOk()
        {
            return GetValidatedRegistrationNumber(RegistrationNumber) > 0;
        }

        private void FinishWithOk(System.Action closeAction)
        {
            // Checked again here because this method can be reached without CanFinishWithOk having
            // been asked. An invalid number throws InvalidDataException instead of being saved.
            long regNoToCheck = GetValidatedRegistrationNumber(RegistrationNumber);
            if (regNoToCheck <= 0)
            {
                throw new InvalidDataException("Invalid RegistrationNumber");
            }

            _model.SaveRegistrationNumber(regNoToCheck);
            closeAction();
        }

        private bool CanFinishWithCancelAndShutdown()
        {
            return true;
        }

        private void FinishWithCancelAndShutdown(System.Action cancelAction)
        {
            cancelAction();
        }
    }
}
