using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.PatientManagement
{
    /// <summary>
    /// The patients a patient list shows: all patients (with the deleted ones when
    /// <see cref="IncludeDeleted"/> is set) whose name or card id contains every word of
    /// <see cref="SearchText"/>. The list is read again when the search changes and when another
    /// station announces a patient change, until the provider is disposed.
    /// </summary>
    public class PatientListDataProvider : NotifyPropertyChangedBase, IDisposable
    {
        private static readonly char[] SearchSeparators = { ' ', ',', ';' };

        private readonly ILogger _logger;
        private readonly IPatientManager _patientManager;
        private IDisposable _patientNotificationRegistration;
        private string _searchText;
        private bool _includeDeleted;
        private IReadOnlyList<IPatientModel> _patients = new IPatientModel[0];

        /// <param name="isClient">True on a client station; the list is read through the patient manager either way.</param>
        /// <param name="loadImmediately">True to read the list at once; else it is read on the first search.</param>
        public PatientListDataProvider(ILoggerService loggerService, INotificationReceiver notificationReceiver, IPatientDataService patientDataService,
            IPatientManager patientManager, bool isClient, bool? loadImmediately = null)
        {
            _logger = loggerService.GetLogger(GetType());
            _patientManager = patientManager;
            _patientNotificationRegistration = notificationReceiver?.RegisterFor<PatientNotification>(notification => Refresh());

            if (loadImmediately == true)
            {
                Refresh();
            }
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                if (_searchText == value)
                {
                    return;
                }

                _searchText = value;
                RaisePropertyChanged(nameof(SearchText));
                Refresh();
            }
        }

        public bool IncludeDeleted
        {
            get => _includeDeleted;
            set
            {
                if (_includeDeleted == value)
                {
                    return;
                }

                _includeDeleted = value;
                RaisePropertyChanged(nameof(IncludeDeleted));
                Refresh();
            }
        }

        public IReadOnlyList<IPatientModel> Patients
        {
            get => _patients;
            private set
            {
                _patients = value;
                RaisePropertyChanged(nameof(Patients));
            }
        }

        /// <summary>
        /// Reads the list again. A failing read is logged and leaves the previous list.
        /// </summary>
        public void Refresh()
        {
            if (_patientNotificationRegistration == null)
            {
                return;
            }

            try
            {
                var words = (SearchText ?? string.Empty).Split(SearchSeparators, StringSplitOptions.RemoveEmptyEntries);
                Patients = _patientManager.GetAllPatientModels(0, 0, IncludeDeleted)
                    .Where(patient => words.All(word => Contains(patient.LastName, word) || Contains(patient.FirstName, word) || Contains(patient.CardId, word)))
                    .ToList();
            }
            catch (Exception exception)
            {
                _logger.Error("The patient list could not be read.", exception);
            }
        }

        public void Dispose()
        {
            _patientNotificationRegistration?.Dispose();
            _patientNotificationRegistration = null;
        }

        private static bool Contains(string value, string word)
        {
            return value != null && value.IndexOf(word, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }
    }
}
