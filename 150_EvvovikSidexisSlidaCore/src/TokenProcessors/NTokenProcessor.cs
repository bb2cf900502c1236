/*
 * Turns incoming N tokens into patient records. Each token becomes a patient DTO paired with its
 * token; stored patients that match by card ID, or by name and birth date, are updated, and the
 * other entries are inserted. Matching runs first against the database, then in memory between
 * stored patients and entries, with name comparisons under the de-DE culture. Updates skip stored
 * patients whose combination of changes is refused, run under per-patient write locks, and
 * undelete saved patients that were deleted. After both saves, bulk change notifications are
 * published, and each save result is mapped back to its token by patient Guid.
 */
using VelnoLin.Business.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Notifications.Dto.V1.Patients;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using static VelnoLin.Tools.Extensions.EnumerableExtensions;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.Slida.SidexisExecutionLogic;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessors;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Extensions;
using Evvovik.Sidexis.SlidaCore.Results;
using Evvovik.Sidexis.SlidaCore.TokenCommon;
using Evvovik.Sidexis.SlidaCore.TokenProcessingContracts.Results;
using Evvovik.Sidexis.SlidaCore.Tokens;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Evvovik.Sidexis.SlidaCore.TokenProcessors
{
    public class NTokenProcessor : ISlidaTokenProcessor<NToken>
    {
        private readonly ILogger _logger;
        private readonly IPatientManager _patientManager;
        private readonly ILegacyPatientDataService _patientDataService;
        private readonly INotificationSendingManager _notificationSink;
        private readonly ILockManager _lockManager;
        /// <summary>
        /// Wraps the user manager passed to the constructor; in this class it only resolves a
        /// token's permanent dentist into a doctor key.
        /// </summary>
        private readonly CachedUserManager _cachedUserManager;

        public NTokenProcessor(ILoggerService loggerService,
            IPatientManager patientManager,
            ILegacyPatientDataService patientDataService,
            IUserManager owsUserManager,
            INotificationManager notificationManager,
            INotificationSendingManager notificationSink,
            ILockManager lockManager)
        {
            _logger = loggerService.GetLogger(GetType());
            _patientManager = patientManager;
            _patientDataService = patientDataService;
            _cachedUserManager = new CachedUserManager(owsUserManager);
            _notificationSink = notificationSink;
            _lockManager = lockManager;

            // The notification manager is not stored; PatientNotification is registered on it once
            // per processor instance, at construction.
            notificationManager.RegisterNotificationType(typeof(PatientNotification));
        }

        public IEnumerable<TokenProcessResult> Process(IEnumerable<NToken> tokens)
        {
            // Materialising once means a lazily produced token sequence is enumerated a single
            // time, for both the count and the processing.
            var validTokens = tokens as NToken[] ?? tokens.ToArray();
            _logger.Debug($"Starting to process '{validTokens.Length}' tokens.");

            // ToList runs the lazy result mapping now, so every token result is built before
            // Process returns, against the entries as they stand after the saves.
            return DoProcess(validTokens).ToList();
        }

        private IEnumerable<TokenProcessResult> DoProcess(IEnumerable<NToken> validTokens)
        {
            // ToArray is required because CreatePatientsWithTokens is an iterator: each new
            // enumeration would build fresh PatientDto objects and repeat doctor lookups, while
            // later steps swap Patient on, and stamp, these same entry objects.
            var patientsWithTokens = CreatePatientsWithTokens(validTokens).ToArray();
            var existingPatients = GetExistingPatientsWithTokens(patientsWithTokens).ToArray();
            // An entry matched by any stored patient goes to the update path; only unmatched
            // entries are inserted.
            var newPatients = patientsWithTokens.Except(existingPatients).ToArray();

            var insertResult = InsertPatientsByNTokens(newPatients);
            // The update path searches the database again with the existing entries, then matches
            // them to the stored patients.
            var updateResult = UpdatePatientsByNTokens(existingPatients);

            // Runs after both saves, so notifications cover only patients those saves reported as
            // updated or created.
            NotifyAboutChanges(updateResult, insertResult);

            var insertedResults = CreateTokenProcessResults(insertResult.InsertedPatientResults, patientsWithTokens);
            var notInsertedResults = CreateTokenProcessResults(insertResult.NotInsertedPatientResults, patientsWithTokens);

            // Updated patients get an empty ValidationResult, so no violations. Their Guid is that
            // of the stored patient, which UpdatePatientsByNTokens copied onto the matching
            // entries, so the Guid lookup finds their tokens.
            var updatedPatientSaveResult = CreateTokenProcessResults(updateResult.UpdatedPatients.Select(upr => new PatientSaveResult(upr.NewPatient, new ValidationResult())), patientsWithTokens);

            var notUpdatedResults = CreateTokenProcessResults(updateResult.NotUpdatedPatientResults, patientsWithTokens);

            // Results are grouped by outcome, not in token order. When several tokens resolve to
            // one stored patient, that patient's result is attached to the first entry carrying
            // its Guid.
            return insertedResults.Concat(notInsertedResults).Concat(updatedPatientSaveResult).Concat(notUpdatedResults);
        }

        /// <summary>
        /// Publishes change records for updated patients first, then for created ones; update
        /// records carry the old and new compact DTOs, insert records a null old value.
        /// </summary>
        private void NotifyAboutChanges(
            PatientsUpdateResult updateResult,
            PatientsInsertResult insertResult)
        {
            // Batches hold at most 100 records each; for example, 250 updated patients give three
            // notifications of 100, 100 and 50.
            foreach (var chunkOfUpdated in updateResult.UpdatedPatients.Chunkify(100))
            {
                var notification = new PatientBulkChangeNotification(chunkOfUpdated.Select(updateInfo => new PatientChange(updateInfo.OldPatient.ToCompactDto(), updateInfo.NewPatient.ToCompactDto())).ToList());
                _notificationSink.PublishNotification(new PublishUseCaseNotificationRequest(notification));
                _logger.Debug("Send PatientBulkSaveNotification");
            }

            foreach (var chunkOfCreated in insertResult.InsertedPatientResults.Chunkify(100))
            {
                var notification = new PatientBulkChangeNotification(chunkOfCreated.Select(insertionInfo => new PatientChange(null, insertionInfo.Patient.ToCompactDto())).ToList());
                _notificationSink.PublishNotification(new PublishUseCaseNotificationRequest(notification));
                _logger.Debug("Send PatientBulkSaveNotification");
            }
        }

        /// <summary>
        /// Returns empty lists for an empty input without querying the database; on any failure
        /// every incoming patient is reported as not updated with the exception
        /// message.
        /// </summary>
        private PatientsUpdateResult UpdatePatientsByNTokens(PatientWithToken[] newPatientsWithTokens)
        {
            if (newPatientsWithTokens.Length == 0)
            {
                return new PatientsUpdateResult
                {
                    UpdatedPatients = new (),
                    NotUpdatedPatientResults = new (),
                };
            }

            // The search runs outside the try, so a failing search propagates to the caller
            // instead of becoming per-patient failures.
            var patientsInDb = FindPatientsInDb(newPatientsWithTokens).ToArray();

            PatientsUpdateResult result;
            try
            {
                // UpdatePatients rethrows save failures after releasing its locks, and they land
                // in the catch below.
                var updateResult = UpdatePatients(patientsInDb, newPatientsWithTokens);

                // Each entry's Patient is swapped for the stored patient it matches, so save
                // results, which carry stored Guids, can be mapped back to tokens; an entry with
                // no stored match keeps its own DTO.
                newPatientsWithTokens.ForEach(pt =>
                {
                    var updatedPatient = GetUpdatedPatient(pt.Patient, patientsInDb);

                    if (updatedPatient == null)
                    {
                        return;
                    }

                    pt.Patient = updatedPatient;
                });

                _logger.Debug($"Updated {patientsInDb.Count()} patients");
                result = updateResult;
            }
            catch (Exception exception)
            {
                _logger.Error($"An error occurred when updating {newPatientsWithTokens.Count()} patients", exception);
                // Here the entries keep their own DTOs, and the failure results carry those same
                // objects, so the Guid lookup still finds a token for each.
                result = new PatientsUpdateResult
                {
                    UpdatedPatients = new (),
                    NotUpdatedPatientResults = newPatientsWithTokens.Select(patientWithToken => new PatientSaveResult(patientWithToken.Patient, new (){Violations = { exception.Message } })).ToList(),
                };
            }

            return result;
        }

        /// <summary>
        /// Empty input returns empty lists without saving; if the save throws, every entry to
        /// create is reported as not inserted, with the exception message as its violation.
        /// </summary>
        private PatientsInsertResult InsertPatientsByNTokens(PatientWithToken[] patientsToCreate)
        {
            if (!patientsToCreate.Any())
            {
                return new PatientsInsertResult
                {
                    InsertedPatientResults = new(),
                    NotInsertedPatientResults = new(),
                };
            }

            try
            {
                // InsertPatients stamps EntryDate on the entries' own DTOs, so inserted results
                // share their Guids with the entries.
                var insertionResults = InsertPatients(patientsToCreate);
                _logger.Debug($"Created {insertionResults.SavedPatients.Count()} patients");
                return new PatientsInsertResult
                {
                    InsertedPatientResults = insertionResults.SavedPatients.ToList(),
                    NotInsertedPatientResults = insertionResults.UnsavedPatients.ToList()
                };
            }
            catch (Exception exception)
            {
                _logger.Error($"An error occurred when inserting {patientsToCreate.Count()} patients", exception);
                return new PatientsInsertResult
                {
                    InsertedPatientResults = new (),
                    NotInsertedPatientResults = patientsToCreate.Select(patientWithToken => new PatientSaveResult(patientWithToken.Patient, new (){Violations = { exception.Message } })).ToList()
                };
            }
        }

        /// <summary>
        /// The second argument holds the incoming entries; First throws if no
        /// entry has the result's Guid, so every result patient must share its Guid with one of the
        /// incoming entries.
        /// </summary>
        private static IEnumerable<TokenProcessResult> CreateTokenProcessResults(IEnumerable<PatientSaveResult> patientSaveResults, PatientWithToken[] originalPatientsAndTheirTokens)
        {
            foreach (var patientSaveResult in patientSaveResults)
            {
                // Message is the validation result's string form, set for successes as well as
                // failures.
                var result = new TokenProcessResult
                {
                    Success = patientSaveResult.ValidationResult.Success,
                    Token = originalPatientsAndTheirTokens.First(ptc => ptc.Patient.Guid == patientSaveResult.Patient.Guid).Token,
                    Message = patientSaveResult.ValidationResult.ToString(),
                };

                yield return result;
            }
        }

        private PatientsUpdateResult UpdatePatients(VelnoLin.Data.Dto.PatientDto[] dbPatientsRef, PatientWithToken[] newPatientsWithTokens)
        {
            // Clones are taken before UpdatePatientProperties mutates the stored patients in
            // place, so they keep the pre-update state used as OldPatient in the change
            // notifications.
            var oldDbPatients = dbPatientsRef.Select(patient => patient.Clone()).ToArray();

            // Stored patients whose combination of changes is refused are left out of the update
            // entirely and reported with a fixed violation at the end.
            var patientsNotAllowedToModify = GetPatientsNotAllowedToModify(dbPatientsRef, newPatientsWithTokens).ToArray();

            var patientsInDb = dbPatientsRef.Except(patientsNotAllowedToModify).ToArray();

            // Returns every remaining stored patient, changed or not, so all of them go to
            // SaveAll.
            var allowedToModify = UpdatePatientProperties(patientsInDb, newPatientsWithTokens, out var changedPatients).ToList();

            var patientUpdateInfos = new List<PatientUpdateInfo>();

            var patientsToUpdate = allowedToModify.Select(patient => patient.Guid).ToList();

            // One synchronized write lock per patient Guid is taken before the save and released
            // in finally; the locks cover the save, the undelete step and the old/new pairing.
            var savedPatientsLocks = patientsToUpdate.Select(patient => new LockRequest(patient, LockLevel.Synchronized, LockType.Write)).ToList();
            PatientSaveResults patientSaveResults;
            _lockManager.AcquireLocks(savedPatientsLocks);
            try
            {
                patientSaveResults = _patientDataService.SaveAll(allowedToModify);

                // Runs before the pairing: a saved patient marked deleted is undeleted; failures
                // there are only logged and leave the save result unchanged.
                patientSaveResults.SavedPatients.ForEach(RestoreUpdatedPatients);
                patientSaveResults.SavedPatients.ForEach(patientSaveResult =>
                {
                    var newPatient = (PatientDto) patientSaveResult.Patient;

                    // Pairs each saved patient with its pre-update clone, by card ID or by names
                    // and birth date. If neither matches, for example when the card ID and birth
                    // date both changed, no update info is recorded, so no notification and no
                    // token result follow for that patient.
                    var oldPatient = GetUpdatedPatient(newPatient, oldDbPatients);

                    if (oldPatient == null)
                    {
                        return;
                    }

                    patientUpdateInfos.Add(new PatientUpdateInfo
                    {
                        OldPatient = oldPatient,
                        NewPatient = newPatient,
                    });
                });
            }
            catch (Exception exception)
            {
                _logger.Error("An exception occurred during bulk save of patients to update.", exception);
                // Rethrown so that UpdatePatientsByNTokens reports every incoming patient as not
                // updated; the finally block still releases the locks first.
                throw;
            }
            finally
            {
                if (savedPatientsLocks != null)
                {
                    _lockManager.ReleaseLocks(savedPatientsLocks);
                }
            }

            // The refused patients' failed results carry the stored patient, whose Guid is found
            // on the entries once UpdatePatientsByNTokens has swapped them in.
            var patientChangesAllowed = patientsNotAllowedToModify.Select(CreateInvalidCombinationOfChangesResult());

            var updateResults = new List<PatientSaveResult>();

            updateResults.AddRange(patientSaveResults.UnsavedPatients);
            updateResults.AddRange(patientChangesAllowed);

            var result = new PatientsUpdateResult
            {
                UpdatedPatients = patientUpdateInfos,
                NotUpdatedPatientResults = updateResults.ToList()
            };

            return result;
        }

        /// <summary>
        /// Looks up the patient model by Guid and undeletes it if it is marked deleted. A missing
        /// model is thrown and caught locally. All errors are logged, with the message chosen by
        /// whether the model was obtained, and never rethrown, so the patient stays saved even when
        /// the undelete fails.
        /// </summary>
        private void RestoreUpdatedPatients(PatientSaveResult patientSaveResult)
        {
            IPatientModel patient = null;
            try
            {
                var patientModel = _patientManager.TryGetPatient(patientSaveResult.Patient.Guid, true);
                if (patientModel == null)
                {
                    throw new OwsElementNotFoundException($"The patient with guid={patientSaveResult.Patient.Guid} cannot be found.");
                }

                patient = patientModel;
                if (patient.IsDeleted)
                {
                    _patientManager.UndeletePatient(patient);
                }
            }
            catch (Exception e)
            {
                if (patient == null)
                {
                    _logger.Error($"An exception occurred while getting the patient model for the patient with guid={patientSaveResult.Patient.Guid}", e);
                }
                else
                {
                    _logger.Error($"An exception occurred during restore operation for deleted and updated patient with guid={patientSaveResult.Patient.Guid}", e);
                }
            }
        }

        /// <summary>
        /// Entries with an external card ID are searched by card ID. The others are searched by
        /// last name, keeping only stored patients without a card ID whose first name and birth
        /// date also match. Both searches run in chunks of 500.
        /// </summary>
        private IEnumerable<PatientDto> FindPatientsInDb(PatientWithToken[] patientRequests)
        {
            var withCardIds = patientRequests.Where(patientWithToken => patientWithToken.Patient.HasExternalCardId()).ToArray();
            var withoutCardIds = patientRequests.Where(patientWithToken => patientWithToken.Patient.HasExternalCardId() == false).ToArray();


            var foundWithCardId = BulkSearchPatientsByCardId(withCardIds.Select(pt => pt.Patient).ToArray()).ToArray();
            var foundWithoutCardId = SearchPatientsByNameWithoutCardId(withoutCardIds.Select(pt => pt.Patient).ToArray()).ToArray();

            return foundWithCardId.Concat(foundWithoutCardId);
        }

        /// <summary>
        /// Card ID matches take priority: if any entry shares the stored patient's card ID, only
        /// those entries are returned. Otherwise the method returns entries equal in first and last
        /// name (ignoring case under de-DE) and in birth date, which must be absent on both sides
        /// or equal.
        /// </summary>
        internal IEnumerable<PatientWithToken> GetMatchingPatientsWithTokens(PatientDto patientFromDb, PatientWithToken[] allPatientsWithTokens)
        {
            var result = allPatientsWithTokens
                .Where(patientWithToken => IsMatchingCardId(patientWithToken.Patient.CardId, patientFromDb.CardId)).ToList();

            if (result.Any())
            {
                return result;
            }

            // The thread culture is switched to de-DE for the CurrentCultureIgnoreCase comparisons
            // and restored afterwards; ToList must run before the restore so the lazy Where is
            // evaluated under de-DE.
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("de-DE");

            result = allPatientsWithTokens.Where(pt =>
            {
                var firstNamesAreEqual = string.Equals(pt.Patient.FirstName, patientFromDb.FirstName, StringComparison.CurrentCultureIgnoreCase);
                var lastNameAreEqual = string.Equals(pt.Patient.LastName, patientFromDb.LastName, StringComparison.CurrentCultureIgnoreCase);

                if (firstNamesAreEqual == false || lastNameAreEqual == false)
                {
                    return false;
                }

                if (pt.Patient.BirthDate.HasValue != patientFromDb.BirthDate.HasValue)
                {
                    return false;
                }

                if (pt.Patient.BirthDate.HasValue == false)
                {
                    return true;
                }

                var birthDatesAreEqual = pt.Patient.BirthDate.GetValueOrDefault() == patientFromDb.BirthDate.GetValueOrDefault();

                return birthDatesAreEqual;
            }).ToList();

            Thread.CurrentThread.CurrentCulture = currentCulture;

            return result;
        }
        /// <summary>
        /// Follows the same rules as GetMatchingPatientsWithTokens but returns a single entry, the
        /// last match. When several tokens target one patient, the later token's data is the one
        /// applied. Returns null when nothing matches.
        /// </summary>
        internal PatientWithToken GetMatchingPatientWithToken(PatientDto patientFromDb, PatientWithToken[] allPatientsWithTokens)
        {
            var result = allPatientsWithTokens.LastOrDefault(pt => IsMatchingCardId(pt.Patient.CardId, patientFromDb.CardId));

            if (result != null)
            {
                return result;
            }

            var currentCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("de-DE");

            result = allPatientsWithTokens.LastOrDefault(pt =>
            {
                var firstNamesAreEqual = string.Equals(pt.Patient.FirstName, patientFromDb.FirstName, StringComparison.CurrentCultureIgnoreCase);
                var lastNameAreEqual = string.Equals(pt.Patient.LastName, patientFromDb.LastName, StringComparison.CurrentCultureIgnoreCase);

                if (firstNamesAreEqual == false || lastNameAreEqual == false)
                {
                    return false;
                }

                if (pt.Patient.BirthDate.HasValue != patientFromDb.BirthDate.HasValue)
                {
                    return false;
                }

                if (pt.Patient.BirthDate.HasValue == false)
                {
                    return true;
                }

                var birthDatesAreEqual = pt.Patient.BirthDate.GetValueOrDefault() == patientFromDb.BirthDate.GetValueOrDefault();

                return birthDatesAreEqual;
            });

            Thread.CurrentThread.CurrentCulture = currentCulture;

            return result;
        }

        /// <summary>
        /// Either ID null or empty gives false, so two patients without card IDs never match here
        /// and fall through to the name and birth date check.
        /// </summary>
        internal bool IsMatchingCardId(string cardId1, string cardId2)
        {
            if (cardId1.IsNullOrEmpty())
            {
                return false;
            }

            if (cardId2.IsNullOrEmpty())
            {
                return false;
            }

            return cardId1.EqualsCaseInsensitive(cardId2);
        }

        /// <summary>
        /// Returns the first patient in the array that matches the given one, by card ID first,
        /// then by names and birth date under de-DE, or null. It maps entries to stored patients
        /// and saved patients to their pre-update clones.
        /// </summary>
        internal PatientDto GetUpdatedPatient(PatientDto patientForUpdate, PatientDto[] allUpdatedPatients)
        {
            var matchingPatient = allUpdatedPatients.FirstOrDefault(patient => IsMatchingCardId(patient.CardId, patientForUpdate.CardId));

            if (matchingPatient != null)
            {
                return matchingPatient;
            }

            var currentCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("de-DE");

            var result = allUpdatedPatients.FirstOrDefault(patient =>
            {
                if (string.Equals(patient.FirstName, patientForUpdate.FirstName, StringComparison.CurrentCultureIgnoreCase) == false)
                {
                    return false;
                }

                if (string.Equals(patient.LastName, patientForUpdate.LastName, StringComparison.CurrentCultureIgnoreCase) == false)
                {
                    return false;
                }

                var patientBirthDate = patient.BirthDate;
                var patientForUpdateBirthDate = patientForUpdate.BirthDate;
                if (patientBirthDate.HasValue != patientForUpdateBirthDate.HasValue)
                {
                    return false;
                }

                if (patientBirthDate.HasValue == false)
                {
                    return true;
                }

                var birthDatesAreEqual = patientBirthDate.GetValueOrDefault() == patientForUpdateBirthDate.GetValueOrDefault();

                return birthDatesAreEqual;
            });

            Thread.CurrentThread.CurrentCulture = currentCulture;

            return result;
        }

        /// <summary>
        /// Checks each stored patient against its last matching entry with
        /// CombinationOfChangesIsAllowed, and expects every stored patient passed in to have a
        /// matching entry.
        /// </summary>
        private IEnumerable<PatientDto> GetPatientsNotAllowedToModify(IEnumerable<PatientDto> patientsFromDb, PatientWithToken[] existingPatients)
        {
            var notAllowedForUpdate = new List<PatientDto>();

            foreach (var patientFromDb in patientsFromDb)
            {
                var patientWithToken = GetMatchingPatientWithToken(patientFromDb, existingPatients);

                var combinationIsAllowed = patientFromDb.ToPatientInfo().CombinationOfChangesIsAllowed(patientWithToken.Patient.ToPatientInfo(), false);

                if (combinationIsAllowed == false)
                {
                    notAllowedForUpdate.Add(patientFromDb);
                }
            }

            return notAllowedForUpdate;
        }

        /// <summary>
        /// Returns a projector rather than a result, so it can be passed straight to Select; every
        /// result carries the same fixed violation text.
        /// </summary>
        private static Func<PatientDto, PatientSaveResult> CreateInvalidCombinationOfChangesResult()
        {
            return patient => new PatientSaveResult(patient, new()
            {
                Violations =
                {
                    "Combination of changes is not allowed."
                }
            });
        }

        /// <summary>
        /// Mutates the stored patients in place from their last matching entries and returns the
        /// same array, including unmatched patients, which stay as they were. changedPatients
        /// receives the Guid of each patient whose names were recased or whose payload differs from
        /// the entry; this is checked before the card-ID branch copies further fields.
        /// </summary>
        internal IEnumerable<PatientDto> UpdatePatientProperties(PatientDto[] patientsInDb, PatientWithToken[] patientsWithTokens, out ISet<Guid> changedPatients)
        {
            changedPatients = new HashSet<Guid>();

            foreach (var patient in patientsInDb)
            {
                var patientWithToken = GetMatchingPatientWithToken(patient, patientsWithTokens);

                if (patientWithToken == null)
                {
                    continue;
                }

                var currentCulture = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("de-DE");

                var namesReplaced = false;
                // Only differences that vanish when case is ignored under de-DE are adopted here.
                // For example, stored "mueller" and incoming "Mueller" compare equal but differ
                // exactly, so the stored name becomes "Mueller" and namesReplaced is set.
                if (string.Equals(patientWithToken.Patient.FirstName, patient.FirstName, StringComparison.CurrentCultureIgnoreCase))
                {
                    if (patient.FirstName != patientWithToken.Patient.FirstName)
                    {
                        patient.FirstName = patientWithToken.Patient.FirstName;
                        namesReplaced = true;
                    }
                }

                if (string.Equals(patientWithToken.Patient.LastName, patient.LastName, StringComparison.CurrentCultureIgnoreCase))
                {
                    if (patient.LastName != patientWithToken.Patient.LastName)
                    {
                        patient.LastName = patientWithToken.Patient.LastName;
                        namesReplaced = true;
                    }
                }

                Thread.CurrentThread.CurrentCulture = currentCulture;

                if (namesReplaced || !patient.IsPayloadEqualsTo(patientWithToken.Patient))
                {
                    changedPatients.Add(patient.Guid);
                }

                // Further fields are copied only from entries with a card ID. Names are
                // overwritten wholesale only if no name was recased above; after a recasing, the
                // other name keeps its stored value even if it differs.
                if (patientWithToken.Patient.CardId.IsNullOrEmpty() == false)
                {
                    if (namesReplaced == false)
                    {
                        patient.FirstName = patientWithToken.Patient.FirstName;
                        patient.LastName = patientWithToken.Patient.LastName;
                    }

                    patient.BirthDate = patientWithToken.Patient.BirthDate;
                    patient.Sex = patientWithToken.Patient.Sex;
                    patient.AttendingDoctorId = patientWithToken.Patient.AttendingDoctorId;
                    // The card ID is taken over and marked external when it differs ignoring case,
                    // or when either side is not marked external. An equal ID already external on
                    // both sides keeps its stored form.
                    if (patientWithToken.Patient.CardId.EqualsCaseInsensitive(patient.CardId) == false ||
                        patientWithToken.Patient.IsCardIdExternal == false || patient.IsCardIdExternal == false)
                    {
                        patient.IsCardIdExternal = true;
                        patient.CardId = patientWithToken.Patient.CardId;
                    }
                }
            }

            return patientsInDb;
        }

        /// <summary>
        /// Stamps each new patient's EntryDate with local DateTime.Now, then saves all of them in
        /// one SaveAll call.
        /// </summary>
        private PatientSaveResults InsertPatients(PatientWithToken[] patientsToCreate)
        {
            patientsToCreate.ForEach(patientWithToken =>
            {
                patientWithToken.Patient.EntryDate = DateTime.Now;
            });

            return _patientDataService.SaveAll(patientsToCreate.Select(ptc => ptc.Patient));
        }

        private IEnumerable<PatientWithToken> CreatePatientsWithTokens(IEnumerable<NToken> tokens)
        {
            foreach (var token in tokens)
            {
                var patient = CreatePatient(token);
                var ptc = new PatientWithToken
                {
                    Patient = patient,
                    Token = token
                };
                yield return ptc;
            }
        }

        /// <summary>
        /// Names are trimmed, with null staying null, and a blank card ID becomes null, so
        /// IsMatchingCardId treats whitespace-only input as having no card ID.
        /// </summary>
        private PatientDto CreatePatient(INToken token)
        {
            var patientInfo = token.IdData.ToExternalPatientInfo();

            var patient = new PatientDto()
            {
                FirstName = patientInfo.FirstName?.Trim(),
                LastName = patientInfo.LastName?.Trim(),
                BirthDate = patientInfo.BirthDate,
                CardId = string.IsNullOrWhiteSpace(patientInfo.CardId) ? null : patientInfo.CardId,
                IsCardIdExternal = patientInfo.IsCardIdExternal,
                AttendingDoctorId = TryGetAttendingDoctorKey(token),
                Sex = GenderConverter.Convert(token.Sex),
            };

            return patient;
        }

        /// <summary>
        /// A blank PermanentDentist yields no doctor; otherwise the cached user manager finds or
        /// creates one, and a null from it also yields null.
        /// </summary>
        private int? TryGetAttendingDoctorKey(INToken token)
        {
            if (string.IsNullOrWhiteSpace(token.PermanentDentist))
            {
                return null;
            }

            return _cachedUserManager.FindOrCreateDoctor(token.PermanentDentist)?.Key;
        }

        /// <summary>
        /// Distinct keeps an entry once when several stored patients match it.
        /// </summary>
        private IEnumerable<PatientWithToken> GetExistingPatientsWithTokens(PatientWithToken[] patientsWithTokens)
        {
            return FindPatientsInDb(patientsWithTokens).SelectMany(patientFromDb =>
            {
                return GetMatchingPatientsWithTokens(patientFromDb, patientsWithTokens);
            }).Distinct().ToArray();
        }

        /// <summary>
        /// Chunks of 500 bound how many card IDs a single search query carries.
        /// </summary>
        private IEnumerable<PatientDto> BulkSearchPatientsByCardId(IEnumerable<PatientDto> patientsToSearch)
        {
            return patientsToSearch.Chunkify(500).SelectMany(SearchPatientsByCardId);
        }

        /// <summary>
        /// An empty chunk returns nothing without a query; otherwise one query filters CardId by
        /// all of the chunk's card IDs.
        /// </summary>
        private IEnumerable<PatientDto> SearchPatientsByCardId(IEnumerable<PatientDto> patientsToSearch)
        {
            var patients = patientsToSearch as PatientDto[] ?? patientsToSearch.ToArray();

            if (patients.Any() == false)
            {
                return Enumerable.Empty<PatientDto>();
            }

            var queryFilter = new AndQueryList();
            var cardIds = patients.Select(patient => patient.CardId);
            queryFilter.AddQueryEntry(nameof(PatientDto.CardId), cardIds, QueryOperator.Is);
            return _patientDataService.SearchPatients(queryFilter, 0, 0, true);
        }

        /// <summary>
        /// The database search narrows candidates by last name only. The exact check on last name,
        /// first name and birth date runs in memory under de-DE, with ToArray before the culture is
        /// restored so the comparisons, and the lazy search, run under it.
        /// </summary>
        private IEnumerable<PatientDto> SearchPatientsByNameWithoutCardId(PatientDto[] patients)
        {
            if (patients.Any() == false)
            {
                return Enumerable.Empty<PatientDto>();
            }

            var possiblePatients = BulkSearchPatientsByLastName(patients).Where(patient => patient.CardId.IsNullOrEmpty());

            var currentCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("de-DE");

            var result = possiblePatients.Where(patient => patients.Any(otherPatient =>
            {
                var lastNamesAreEqual = string.Equals(patient.LastName, otherPatient.LastName, StringComparison.CurrentCultureIgnoreCase);

                if (lastNamesAreEqual == false)
                {
                    return false;
                }

                var firstNamesAreEqual = string.Equals(patient.FirstName, otherPatient.FirstName, StringComparison.CurrentCultureIgnoreCase);

                if (firstNamesAreEqual == false)
                {
                    return false;
                }

                if (patient.BirthDate.HasValue != otherPatient.BirthDate.HasValue)
                {
                    return false;
                }

                if (patient.BirthDate.HasValue == false)
                {
                    return true;
                }

                var birthDatesAreEqual = patient.BirthDate.GetValueOrDefault() == otherPatient.BirthDate.GetValueOrDefault();

                return birthDatesAreEqual;
            })).ToArray();

            Thread.CurrentThread.CurrentCulture = currentCulture;

            return result;
        }

        private IEnumerable<PatientDto> BulkSearchPatientsByLastName(IEnumerable<PatientDto> patientsToSearchFor)
        {
            return patientsToSearchFor.Chunkify(500).SelectMany(SearchPatientsByLastName);
        }

        /// <summary>
        /// Callers reach this only with non-empty input, since SearchPatientsByNameWithoutCardId
        /// returns early on an empty array.
        /// </summary>
        private IEnumerable<PatientDto> SearchPatientsByLastName(IEnumerable<PatientDto> patientsToSearchFor)
        {
            IList<string> possiblePatientLastNames = patientsToSearchFor.Select(patientToSearchFor => patientToSearchFor.LastName).ToList();

            var queryFilter = new AndQueryList();
            queryFilter.AddQueryEntry(nameof(PatientDto.LastName), possiblePatientLastNames, QueryOperator.Is);
            return _patientDataService.SearchPatients(queryFilter, 0, 0, true);
        }

        private bool ReplaceSzInPatientNames(PatientDto patientToUpdate, INToken token)
        {
            return ReplaceInPatientNames(patientToUpdate, token, "ß", "ss")
                   | ReplaceInPatientNames(patientToUpdate, token, "ss", "ß");
        }

        private bool ReplaceInPatientNames(PatientDto patientToUpdate, INToken token, string oldValue, string newValue)
        {
            return ReplaceInPatientName(patientToUpdate.FirstName, token.IdData.FirstName, oldValue, newValue, updatedName => patientToUpdate.FirstName = updatedName)
                   | ReplaceInPatientName(patientToUpdate.LastName, token.IdData.LastName, oldValue, newValue, updatedName => patientToUpdate.LastName = updatedName);
        }

        private bool ReplaceInPatientName(string oldName, string newName, string oldValue, string newValue, Action<string> updateName)
        {
            if (oldName.Contains(oldValue) == false || newName.Contains(newValue) == false)
            {
                return false;
            }

            var updatedName = oldName.Replace(oldValue, newValue);

            if (string.CompareOrdinal(updatedName, newName) != 0)
            {
                return false;
            }

            updateName(updatedName);

            return true;
        }
    }
}
