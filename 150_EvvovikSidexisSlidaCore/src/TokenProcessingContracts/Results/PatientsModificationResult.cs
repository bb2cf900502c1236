/*
 * Presents the outcome of one patient insert batch and one update batch as flat sequences of
 * PatientSaveResult. Each method is a lazy iterator, so the two result properties are read only
 * when enumeration starts. A null result object or a null collection contributes nothing rather
 * than throwing.
 */
using System.Collections.Generic;
using VelnoLin.Data.Services.Contracts.Base;

namespace Evvovik.Sidexis.SlidaCore.TokenProcessingContracts.Results
{
  public class PatientsModificationResult
  {
    public PatientsInsertResult PatientsInsertResult { get; set; }
    public PatientsUpdateResult PatientsUpdateResult { get; set; }

    /// <summary>
    /// Items come in a fixed order: inserted, not inserted, updated, then not updated. For example,
    /// two inserts and one failed update give three items in that order.
    /// </summary>
    public IEnumerable<PatientSaveResult> GetAllTokenProcessResults()
    {
      if (PatientsInsertResult?.InsertedPatientResults != null)
      {
        foreach (var patientResult in PatientsInsertResult.InsertedPatientResults)
          yield return patientResult;
      }

      if (PatientsInsertResult?.NotInsertedPatientResults != null)
      {
        foreach (var patientResult in PatientsInsertResult.NotInsertedPatientResults)
          yield return patientResult;
      }

      if (PatientsUpdateResult?.UpdatedPatients != null)
      {
        foreach (var patientUpdate in PatientsUpdateResult.UpdatedPatients)
          yield return new PatientSaveResult(patientUpdate.NewPatient, new ValidationResult());
      }

      if (PatientsUpdateResult?.NotUpdatedPatientResults != null)
      {
        foreach (var patientResult in PatientsUpdateResult.NotUpdatedPatientResults)
          yield return patientResult;
      }
    }

    /// <summary>
    /// Yields only successful inserts; failed inserts are left out.
    /// </summary>
    public IEnumerable<PatientSaveResult> GetInsertedProcessResults()
    {
      if (PatientsInsertResult?.InsertedPatientResults == null)
        yield break;

      foreach (var patientResult in PatientsInsertResult.InsertedPatientResults)
        yield return patientResult;
    }

    public IEnumerable<PatientSaveResult> GetUpdatedProcessResults()
    {
      if (PatientsUpdateResult?.UpdatedPatients == null)
        yield break;

      foreach (var patientUpdate in PatientsUpdateResult.UpdatedPatients)
        yield return new PatientSaveResult(patientUpdate.NewPatient, new ValidationResult());
    }
  }
}
