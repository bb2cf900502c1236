using VelnoLin.Business.PatientManagement.Contracts;

namespace VelnoLin.Presentation.PatientManagement.Contracts
{
  public partial class PatientEventArgs
  {
    /// <summary>
    /// The current patient model.
    /// </summary>
    public IPatientModel Model { get; private set; }

    /// <summary>
    /// The previous patient model; null when none was given.
    /// </summary>
    public IPatientModel Previous { get; private set; }
  }
}
