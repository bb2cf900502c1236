using System;
using System.ComponentModel;

using VelnoLin.Business.PatientManagement.Contracts;

namespace VelnoLin.Presentation.PatientManagement.Contracts
{
  /// <summary>
  /// An item of presentation data that describes an entry in a list of patients.
  /// </summary>
  public interface IPatientListPresentationItem : INotifyPropertyChanged
  {
    #region Methods

    /// <summary>
    /// Fires when the patient data has loaded.
    /// </summary>
    event EventHandler<PatientEventArgs> PatientDataLoaded;

    #endregion

    #region Properties

    /// <summary>
    /// The last name of the patient.
    /// </summary>
    string LastName { get; set; }

    /// <summary>
    /// The first name of the patient.
    /// </summary>
    string FirstName { get; set; }

    /// <summary>
    /// The CARD ID of the patient.
    /// </summary>
    string CardId { get; set; }

    /// <summary>
    /// The birth date of the patient.
    /// </summary>
    DateTime? BirthDate { get; set; }

    /// <summary>
    /// Returns the latest arrival of media data for this patient (if any).
    /// </summary>
    DateTime? LatestMediaDate { get; set; }

    /// <summary>
    /// Is the patient soft-deleted?
    /// </summary>
    bool IsDeleted { get; }

    /// <summary>
    /// Patient data loaded?
    /// </summary>
    bool IsPatientLoaded { get; }

    #endregion
  }
}
