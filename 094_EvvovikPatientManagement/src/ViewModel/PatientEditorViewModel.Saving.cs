using System.Linq;
using System.Threading;
using Evvovik.PatientManagement.Model;

namespace Evvovik.PatientManagement.ViewModel
{
    public partial class PatientEditorViewModel
    {
        /// <summary>
        /// Cancelled when the application shuts down (the one of the patient management), so
        /// saving and loading stop and their failures are not reported any more.
        /// </summary>
        private CancellationTokenSource ShutdownCts => PatientManagementModel.ShutdownCts;

        /// <summary>
        /// The errors of the fields, one a line; null if there are none. Setting null clears the
        /// errors of all fields; setting a text makes it the error of the whole editor (the
        /// entity-level error of <see cref="GetErrors"/>).
        /// </summary>
        public string Error
        {
            get
            {
                lock (_validationErrors)
                {
                    var errors = _validationErrors.Values.Where(error => !string.IsNullOrEmpty(error)).ToArray();
                    return errors.Length == 0 ? null : string.Join("\n", errors);
                }
            }

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    ClearErrors();
                }
                else
                {
                    RaiseError(string.Empty, value);
                }

                RaisePropertyChanged();
                RaisePropertyChanged("HasErrors");
            }
        }
    }
}
