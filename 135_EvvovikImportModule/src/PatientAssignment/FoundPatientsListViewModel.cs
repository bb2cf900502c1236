/*
 * Builds the data for a patient-assignment list from media about to be imported. Initialize splits
 * the media by whether they carry usable patient info and groups the files by patient. It checks
 * each patient against the patient manager and wraps each group in an item view model that holds
 * the create-patient callback. It also gathers the files without patient info and builds a
 * formatted summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts;
using Evvovik.Business.Import.Contracts;
using PropertyChangedBase = VelnoLin.Tools.Types.NotifyPropertyChangedBase;

namespace Evvovik.ImportModule.PatientAssignment
{
    public sealed class FoundPatientsListViewModel : PropertyChangedBase
    {
        private readonly IPatientManager _patientManager;

        public FoundPatientsListViewModel(IPatientManager patientManager)
        {
            _patientManager = patientManager;
        }

        private List<FoundPatientItemViewModel> _foundPatientItemViewModels;

        public List<FoundPatientItemViewModel> FoundPatientItemViewModels
        {
            get { return _foundPatientItemViewModels; }
            private set { _foundPatientItemViewModels = value; }
        }

        private bool _mediaWithoutPatientsFound;
        public bool MediaWithoutPatientsFound
        {
            get { return _mediaWithoutPatientsFound; }
            private set
            {
                _mediaWithoutPatientsFound = value;
            }
        }

        private string _mediaWithoutPatientsAllPaths;
        public string MediaWithoutPatientsAllPaths
        {
            get { return _mediaWithoutPatientsAllPaths; }
            private set
            {
                _mediaWithoutPatientsAllPaths = value;
            }
        }

        private string _sumaryText;
        public string SumaryText
        {
            get { return _sumaryText; }
            private set
            {
                _sumaryText = value;
            }
        }

        internal void Initialize(IList<MediaInfo> mediaInfos, Action<PatientImportInfo> createPatientCallback)
        {
            // The key is true only when patient info is present and not empty. Indexing a lookup
            // with a missing key yields an empty sequence, so either half may be empty without
            // error.
            var lookupMedias = mediaInfos.ToLookup(mediaInfo => mediaInfo.PatientInfo.HasValue && !mediaInfo.PatientInfo.Value.IsEmpty());

            // For example, three files of one patient and one file of another become two items,
            // each holding its file paths. They are sorted by last name, then first name, then
            // birth date.
            FoundPatientItemViewModels = lookupMedias[true]
                .GroupBy(media => media.PatientInfo!.Value, media => media.Filepath)
                .OrderBy(group => group.Key.LastName)
                .ThenBy(group => group.Key.FirstName)
                .ThenBy(group => group.Key.BirthDate)
                .Select(group =>
                {
                    // One query runs per distinct patient, and only whether any match exists is
                    // kept.
                    var searchInDatabase = _patientManager.GetPatients(group.Key).FirstOrDefault();
                    var inDatabase = searchInDatabase is not null;

                    return new FoundPatientItemViewModel(createPatientCallback, group.Key, group.ToList(), inDatabase);
                })
                .ToList();
            
            // The setters raise no notification, so each property is announced here after it is
            // assigned.
            RaisePropertyChanged(nameof(FoundPatientItemViewModels));

            MediaWithoutPatientsFound = lookupMedias[false].Any();
            RaisePropertyChanged(nameof(MediaWithoutPatientsFound));

            // This becomes an empty string when every media item has patient info.
            MediaWithoutPatientsAllPaths = string.Join(Environment.NewLine, lookupMedias[false].Select(media => media.Filepath));
            RaisePropertyChanged(nameof(MediaWithoutPatientsAllPaths));

            // The format arguments are the number of distinct patients, the total media count
            // (including media without patients) and the number of patients not found in the
            // database.
            SumaryText = string.Format(Evvovik.ImportModule.Resources.Properties.Resources.PatientsFoundInMediaToBeImported, FoundPatientItemViewModels.Count, mediaInfos.Count, FoundPatientItemViewModels.Count(itGibtEsHierNichtBitteAendern => !itGibtEsHierNichtBitteAendern.InDatabase));
            RaisePropertyChanged(nameof(SumaryText));
        }
    }
}
