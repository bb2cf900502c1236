using System;
using System.IO;
using System.Linq;
using Evvovik.MediaImExport.FileImport;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Extensions;
using Evvovik.Sidexis.SlidaCore.FileHandling.SlidaMedia;
using Evvovik.Sidexis.SlidaCore.TokenCommon;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Patient;
using VelnoLin.Tools.Extensions.Query;

namespace Evvovik.Sidexis.Business.Common.Slida
{
    /// <summary>
    /// The station's patients for the SLIDA tokens: a token names a patient by its external card id, else by
    /// names and birth date; the patients are read and stored through the patient manager, the registered
    /// patient is the one logged in.
    /// </summary>
    public class SlidaPatientService : ISlidaPatientService
    {
        private readonly IPatientManager _patientManager;
        private readonly IPatientRegistrationManager _patientRegistrationManager;
        private readonly IPatientDataService _patientDataService;
        private readonly CachedUserManager _userManager;
        private readonly Func<IImportWorker> _importWorker;

        public SlidaPatientService(IPatientManager patientManager, IPatientRegistrationManager patientRegistrationManager,
            IPatientDataService patientDataService, IUserManager userManager, Func<IImportWorker> importWorker)
        {
            _patientManager = patientManager;
            _patientRegistrationManager = patientRegistrationManager;
            _patientDataService = patientDataService;
            _userManager = new CachedUserManager(userManager);
            _importWorker = importWorker;
        }

        public bool IsAPatientLoggedIn()
        {
            return _patientRegistrationManager.RegisteredPatient != null;
        }

        public IPatientModel GetPatientModel(IPatientIdentification identification)
        {
            return TryGetPatientModel(identification) ?? _patientManager.CreatePatientModel(identification.ToExternalPatientInfo());
        }

        /// <summary>
        /// A card id is searched among all stored patients (deleted and internal card ids too); without one, the one
        /// patient of the names and birth date is taken.
        /// </summary>
        public IPatientModel TryGetPatientModel(IPatientIdentification identification)
        {
            var patientInfo = identification.ToExternalPatientInfo();
            if (!patientInfo.HasValidExternalCardId())
            {
                return _patientManager.TryFindExistingPatient(new PatientImportInfo(patientInfo.FirstName, patientInfo.LastName, patientInfo.BirthDate), out _);
            }

            var patient = _patientDataService.SearchPatients(new QueryList().AddQueryEntry(nameof(PatientDto.CardId), patientInfo.CardId), 0, 0, true).FirstOrDefault();
            return patient == null ? null : _patientManager.GetPatientModel(patient.Guid, false, true);
        }

        public Guid GetPatientGuid(IPatientIdentification identification)
        {
            return TryGetPatientModel(identification)?.Guid ?? Guid.Empty;
        }

        public bool IsCurrentPatientForAx(IPatientIdentification identification)
        {
            var registeredPatient = _patientRegistrationManager.RegisteredPatient;
            return registeredPatient != null && registeredPatient.Guid == GetPatientGuid(identification);
        }

        public void UndeletePatientModel(IPatientModel patient)
        {
            _patientManager.UndeletePatientModel(patient);
        }

        /// <summary>
        /// Takes the names, birth date and card id the identification gives; stores a new patient, or a stored one
        /// whose identity changed.
        /// </summary>
        public void PersistPatientIfChanged(IPatientModel patient, IPatientIdentification identification)
        {
            var storedIdentity = patient.ToPatientInfo();
            TakeIdentity(patient, identification.ToExternalPatientInfo());
            if (patient.Key == 0 || !storedIdentity.IdentityEquals(patient.ToPatientInfo()))
            {
                _patientManager.SavePatientModel(patient);
            }
        }

        public Guid UpdatePatient(IPatientIdentification identification)
        {
            var patient = GetPatientModel(identification);
            PersistPatientIfChanged(patient, identification);
            return patient.Guid;
        }

        /// <summary>
        /// The stored patient of the token's old identification gets the new one, its sex and its attending dentist,
        /// where the token gives them and the combination of changes is allowed.
        /// </summary>
        public void UpdateExistingPatientByUToken(IUToken token)
        {
            var patient = TryGetPatientModel(token.IdData)
                          ?? throw new OwsElementNotFoundException($"No patient matches the U token's identification {token.IdData}.");
            var newIdentity = new PatientIdentification
            {
                LastName = token.LastName,
                FirstName = token.FirstName,
                DateOfBirth = token.DateOfBirth,
                ExternalCardId = token.ExternalCardId
            }.ToExternalPatientInfo();
            if (!patient.ToPatientInfo().CombinationOfChangesIsAllowed(newIdentity, true))
            {
                throw new InvalidOperationException("Combination of changes is not allowed.");
            }

            TakeIdentity(patient, newIdentity);
            if (!string.IsNullOrEmpty(token.Sex))
            {
                patient.Sex = GenderConverter.Convert(token.Sex);
            }

            if (!string.IsNullOrWhiteSpace(token.PermanentDentist))
            {
                patient.AttendingDoctorId = _userManager.FindOrCreateDoctor(token.PermanentDentist)?.Key;
            }

            _patientManager.SavePatientModel(patient);
        }

        public Guid UpdateExistingPatientByXtoken(IXToken token)
        {
            var patient = TryGetPatientModel(token.IdData);
            if (patient == null)
            {
                return Guid.Empty;
            }

            PersistPatientIfChanged(patient, token.IdData);
            return patient.Guid;
        }

        /// <summary>
        /// Imports the token's image file from the mailbox folder for the patient through the station's import, and
        /// deletes the file once it is stored (or was stored before).
        /// </summary>
        public void FindOrCreatePatientAndImportImage(IMToken token, string pathToImage)
        {
            var patient = GetPatientModel(token.IdData);
            PersistPatientIfChanged(patient, token.IdData);

            var image = SlidaMediaProvider.ValidateInputMedia(pathToImage, token.ImageFileName);
            var dateOfImage = SlidaDateTimeParser.TryParseDateTime(token.DateOfImage, token.TimeOfImage, out var dateTime) ? dateTime : (DateTime?)null;
            var mediaInfo = SlidaFileImporter.GetMediaInfo(new FileStreamProvider(image.MediaFullPathAndName), dateOfImage, token.ImageType);
            if (_importWorker().StoreMTokenMedia(mediaInfo, patient) == StoreMTokenMediaResult.Error)
            {
                throw new IOException($"The image '{image.MediaFullPathAndName}' could not be imported.");
            }

            SlidaMediaProvider.DeleteSourceMedia(image);
        }

        private static void TakeIdentity(IPatientModel patient, PatientInfo identity)
        {
            if (!string.IsNullOrEmpty(identity.FirstName))
                patient.FirstName = identity.FirstName;
            if (!string.IsNullOrEmpty(identity.LastName))
                patient.LastName = identity.LastName;
            if (identity.BirthDate.HasValue)
                patient.BirthDate = identity.BirthDate;
            if (identity.HasValidExternalCardId())
            {
                patient.CardId = identity.CardId;
                patient.IsCardIdExternal = true;
            }
        }
    }
}
