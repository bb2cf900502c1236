/*
 * Pairs one patient's import info with its source file name and database state; all three are set
 * once through the constructor and read only through getters.
 */
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.ImportModule.PatientAssignment
{
    public class ImportItemStatus
    {
        private PatientImportInfo _patientImportInfo;
        private string _fileName;
        private PatientState _patientState;

        /// <summary>
        /// Arguments are stored as given with no null checks, so any property can return null.
        /// </summary>
        public ImportItemStatus(PatientImportInfo patientImportInfo, string fileName, PatientState patientState)
        {
            _patientImportInfo = patientImportInfo;
            _fileName = fileName;
            _patientState = patientState;
        }

        public PatientImportInfo PatientImportInfo
        {
            get
            {
                return _patientImportInfo;
            }
        }

        public string FileName
        {
            get
            {
                return _fileName;
            }
        }

        public PatientState PatientState
        {
            get { return _patientState; }
        }
    }
}
