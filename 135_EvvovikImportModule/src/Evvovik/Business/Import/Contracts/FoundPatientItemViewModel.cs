/*
 * Wraps one found patient for display: it keeps the import info and whether the patient is already
 * in the database, and joins the file paths into one newline-separated text with a count. Its
 * command passes this item's import info back to the caller's callback.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common.Commands;

namespace Evvovik.Business.Import.Contracts
{
    public class FoundPatientItemViewModel
    {
        private readonly OwsUICommand _createPatientCommand;
        private readonly PatientImportInfo _patientImportInfo;
        private readonly bool _inDatabase;
        private readonly string _combinedFilePaths;
        private readonly int _numFilePaths;

        /// <summary>
        /// The file path list is read only here, so later changes to it do not show in
        /// CombinedFilePaths or NumFilePaths.
        /// </summary>
        public FoundPatientItemViewModel(Action<PatientImportInfo> createPatientCallback, PatientImportInfo patientImportInfo, IList<string> filePaths, bool inDatabase)
        {
            _patientImportInfo = patientImportInfo;
            _inDatabase = inDatabase;
            _combinedFilePaths = string.Join(Environment.NewLine, filePaths);
            _numFilePaths = filePaths.Count;
            // The command ignores its parameter and always sends this item's own
            // PatientImportInfo.
            _createPatientCommand = new OwsUICommand(e =>
            {
                createPatientCallback.Invoke(PatientImportInfo);
            });
        }

        public OwsUICommand CreatePatientCommand => _createPatientCommand;

        public PatientImportInfo PatientImportInfo => _patientImportInfo;

        public bool InDatabase => _inDatabase;

        public string CombinedFilePaths => _combinedFilePaths;

        public int NumFilePaths => _numFilePaths;

        /// <summary>
        /// A missing birth date leaves a trailing underscore, e.g. "BtnImportPatient_Doe_Ann_". The
        /// "d" short date follows the current culture.
        /// </summary>
        public string AutomationId
            => $"BtnImportPatient_{PatientImportInfo.LastName}_{PatientImportInfo.FirstName}_{PatientImportInfo.BirthDate?.ToString("d")}";
    }
}
