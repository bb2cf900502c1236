using System.Collections.Generic;
using System.Linq;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Services.Contracts.Base
{
    /// <summary>
    /// The rule violations found when a record was checked before saving; none means it may be
    /// saved.
    /// </summary>
    public class ValidationResult
    {
        public List<string> Violations { get; } = new List<string>();

        public bool Success => Violations.Count == 0;

        public override string ToString()
        {
            return Success ? "OK" : string.Join("; ", Violations);
        }
    }

    /// <summary>
    /// The outcome of saving one patient.
    /// </summary>
    public class PatientSaveResult
    {
        public PatientSaveResult(PatientDto patient, ValidationResult validationResult)
        {
            Patient = patient;
            ValidationResult = validationResult ?? new ValidationResult();
        }

        public PatientDto Patient { get; }

        public ValidationResult ValidationResult { get; }
    }

    /// <summary>
    /// The outcome of saving several patients: those saved and those rejected.
    /// </summary>
    public class PatientSaveResults
    {
        public PatientSaveResults(IEnumerable<PatientSaveResult> results)
        {
            var all = (results ?? Enumerable.Empty<PatientSaveResult>()).ToList();
            SavedPatients = all.Where(result => result.ValidationResult.Success).ToList();
            UnsavedPatients = all.Where(result => !result.ValidationResult.Success).ToList();
        }

        public List<PatientSaveResult> SavedPatients { get; }

        public List<PatientSaveResult> UnsavedPatients { get; }
    }
}
