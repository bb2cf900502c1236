/*
 * Holds display data for one imported patient: its import info, the file paths it came from, and
 * whether user creation may be started. Values are fixed by the constructor, and two derived
 * properties join or count the paths.
 */
using VelnoLin.Business.PatientManagement.Contracts;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.ImportModule.PatientAssignment
{
    public class ImportItemStatusDisplayClass
    {
        private bool _canTriggerUserCreation;
        private IList<string> _filePathes;
        private PatientImportInfo _patientImportInfo;

        
        public ImportItemStatusDisplayClass(
            PatientImportInfo patientImportInfo, 
            IList<string> filePathes, 
            bool canTriggerUserCreation)
        {
            _patientImportInfo = patientImportInfo;
            _canTriggerUserCreation = canTriggerUserCreation;
            _filePathes = filePathes;
        }

        public bool CanTriggerUserCreation
        {
            get { return _canTriggerUserCreation; }
        }

        public IList<string> FilePathes
        {
            get { return _filePathes; }
        }

        public string FilePathesAsSingleString
        {
            get
            {
                // Joins the paths with the platform newline; for example, ["a.xml","b.xml"]
                // becomes "a.xml" + NewLine + "b.xml". A null list yields null, and an empty list
                // makes Aggregate throw InvalidOperationException.
                return _filePathes?.Aggregate((current, next) => current + System.Environment.NewLine + next);    
            }
        }

        public int FilePathesCount
        {
            // A null list counts as zero paths.
            get { return _filePathes?.Count ?? 0; }
        }

        public PatientImportInfo PatientImportInfo
        {
            get
            {
                return _patientImportInfo;
            }
        }
    }
}
