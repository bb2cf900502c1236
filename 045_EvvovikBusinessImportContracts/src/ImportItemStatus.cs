/*
 * Immutable record pairing one file name with the patient data read for it and that patient's
 * state, all fixed at construction.
 */
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.Business.Import.Contracts
{
    public sealed class ImportItemStatus
    {
        public ImportItemStatus(PatientImportInfo patientImportInfo, string fileName, PatientState patientState) {
            this.PatientImportInfo = patientImportInfo;
            this.FileName = fileName;
            this.PatientState = patientState;
        }

        public PatientImportInfo PatientImportInfo { get; }
        public string FileName { get; }
        public PatientState PatientState { get; }
    }
}
