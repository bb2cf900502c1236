/*
 * Read-only display model over a patient and its file paths, exposing the paths as a list, a count
 * and one joined string, plus an automation id.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.Business.Import.Contracts
{
    public class ImportItemStatusDisplayClass
    {
        private bool _canTriggerUserCreation;
        private IList<string> _filePathes;
        private PatientImportInfo _patientImportInfo;

        public ImportItemStatusDisplayClass(PatientImportInfo patientImportInfo,
                                 IList<string> filePathes,
                                 bool canTriggerUserCreation) {
            this._patientImportInfo = patientImportInfo;
            this._canTriggerUserCreation = canTriggerUserCreation;
            this._filePathes = filePathes;
        }

        public bool CanTriggerUserCreation => _canTriggerUserCreation;

        public IList<string> FilePathes => _filePathes;

        /// <summary>
        /// Joins paths with newlines, e.g. [a, b] gives a, newline, b; a null list gives null, and
        /// an empty list makes Aggregate throw.
        /// </summary>
        public string FilePathesAsSingleString =>
            _filePathes?.Aggregate((current, next) => current + Environment.NewLine + next);

        public int FilePathesCount => _filePathes?.Count ?? 0;

        public PatientImportInfo PatientImportInfo => _patientImportInfo;

        /// <summary>
        /// Last name comes before first name, e.g. BtnImportPatient_Doe_Jane.
        /// </summary>
        public string AutomationId => "BtnImportPatient_" + _patientImportInfo.LastName + "_" + _patientImportInfo.FirstName;

    }
}
