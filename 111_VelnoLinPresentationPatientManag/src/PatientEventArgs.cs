using System;

using VelnoLin.Business.PatientManagement.Contracts;

namespace VelnoLin.Presentation.PatientManagement.Contracts
{
  /// <summary>
  /// Event arguments holding information about a patient.
  /// </summary>
  public partial class PatientEventArgs : EventArgs
  {
    /// <summary>
    /// Constructs a new instance of <see cref="PatientEventArgs"/>.
    /// </summary>
    /// <param name="model">The current model.</param>
    /// <param name="previous">The previous model.</param>
    public PatientEventArgs(IPatientModel model, IPatientModel previous)
    {
      // Both arguments are stored as given, with no null check.
      this.Model = model;
      // Previous stays null when built through the single-argument constructor, so handlers must
      // allow for no previous model.
      this.Previous = previous;
    }

    /// <summary>
    /// Constructs a new instance of <see cref="PatientEventArgs"/>.
    /// </summary>
    /// <param name="model">The current patient model.</param>
    public PatientEventArgs(IPatientModel model) : this(model, null)
    {
    }
  }
}
