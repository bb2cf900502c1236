using System;
using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts.Events;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Async;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Data;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.PatientManagement.Model;

namespace Evvovik.PatientManagement.ViewModel
{
    public partial class PatientEditorViewModel
    {
        /// <summary>
        /// Handlers of <see cref="ErrorsChanged"/>.
        /// </summary>
        private EventHandler<DataErrorsChangedEventArgs> ms;

        /// <summary>
        /// Handlers of <see cref="PropertyChanged"/>.
        /// </summary>
        private PropertyChangedEventHandler mt;

        /// <summary>
        /// Creates an editor; <c>InitializeAsync</c> then loads the patient (or import data) to edit.
        /// The list of doctors follows changes of the user list.
        /// </summary>
        public PatientEditorViewModel(PatientManagementModel patientManagementModel,
            PatientManagementUiInteractionService uiInteractionService,
            IUserManager userManager,
            IOwsEventAggregator eventAggregator,
            ILoggerService loggerService)
        {
            _patientManagementModel = patientManagementModel;
            _uiInteractionService = uiInteractionService;
            _userManager = userManager;
            _logger = loggerService.GetLogger(GetType());

            _validateOperation = new AsyncDelayedSingularExecutor();
            _validationErrors = new Dictionary<string, string>();
            _doctors = new ThreadDecoupledObservableCollection<DoctorCollectionItemViewModel>();

            SaveCommand = new OwsCommand(OnSaveCommand, CanSaveCommand);
            CancelCommand = new OwsCommand(OnCancelCommand, CanCancelCommand);
            // The photo can be changed or removed while a patient is being edited.
            ChangeImageCommand = new OwsCommand(OnChangeImageCommand, _ => _patientEditModel != null);
            DeleteImageCommand = new OwsCommand(OnDeleteImageCommand, _ => _patientEditModel != null);

            _eventSubscriptions = new OwsWeakEventSubscriptionManager(this, eventAggregator);
            _eventSubscriptions.Subscribe<UserListChangedEvent, UserListChangedEventArgs>(OnUserListChangedAsync, OwsThreadOption.BackgroundThread);
        }
    }
}
