using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using NHibernate;
using NHibernate.Criterion;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Operation;
using VelnoLin.Data.Management;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.Management.File;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Tools;

namespace VelnoLin.Data.PatientManagement
{
    /// <summary>
    /// Stores, deletes and restores the patients with what belongs to them: deleting a patient softly tags its media
    /// for deletion too (restoring untags them), deleting it permanently removes its media records and their files.
    /// The patient image is a chunk in the patient's folder on the media share (P_&lt;key&gt;\PatientImage), which
    /// the patient record's picture path names.
    /// </summary>
    public class PatientStorageService : IPatientStorageService
    {
        /// <summary>
        /// File name of the patient image chunk inside the patient's folder, e.g.
        /// "P_12\PatientImage".
        /// </summary>
        public const string PatientImageName = "PatientImage";

        private readonly ISessionFactory _sessionFactory;
        private readonly IMediaBaseDataService _mediaBaseDataService;
        private readonly IChunkRepository _chunkRepository;
        private readonly IMediaShare _mediaShare;

        public PatientStorageService(ISessionFactory sessionFactory, IMediaBaseDataService mediaBaseDataService, IChunkRepository chunkRepository, IMediaShare mediaShare)
        {
            _sessionFactory = sessionFactory ?? throw new ArgumentNullException(nameof(sessionFactory));
            _mediaBaseDataService = mediaBaseDataService ?? throw new ArgumentNullException(nameof(mediaBaseDataService));
            _chunkRepository = chunkRepository ?? throw new ArgumentNullException(nameof(chunkRepository));
            _mediaShare = mediaShare ?? throw new ArgumentNullException(nameof(mediaShare));
        }

        /// <summary>
        /// Matches by Guid, not by key. SetMaxResults(1) keeps UniqueResult from throwing when rows
        /// share a Guid. A Guid no patient has throws ArgumentException.
        /// </summary>
        private static async Task<PatientDto> PatientAsync(ISession session, Guid patientGuid, CancellationToken cancellationToken)
        {
            return await session.CreateCriteria<PatientDto>()
                       .Add(Restrictions.Eq(nameof(PatientDto.Guid), patientGuid))
                       .SetMaxResults(1)
                       .UniqueResultAsync<PatientDto>(cancellationToken).ConfigureAwait(false)
                   ?? throw new ArgumentException($"There is no patient with Guid '{patientGuid}'.", nameof(patientGuid));
        }

        /// <summary>
        /// The result always carries an empty impediment list, never null.
        /// </summary>
        private static PatientCompactOperationResultDto Result(PatientCompactDto patient)
        {
            return new PatientCompactOperationResultDto { ResultValue = patient, Impediments = new List<ImpedimentDto>() };
        }

        /// <summary>Inserts a patient without a key (0), updates one with a key; the result holds the patient as stored.</summary>
        public Task<PatientCompactOperationResultDto> SavePatientAsync(PatientCompactDto patientDto, CancellationToken cancellationToken)
        {
            if (patientDto == null)
                throw new ArgumentNullException(nameof(patientDto));

            return _sessionFactory.WriteAsync(async session =>
            {
                // StoreAsync inserts when the key is 0 and updates otherwise; its return value is
                // what the result reports.
                var stored = await session.StoreAsync(patientDto, cancellationToken).ConfigureAwait(false);
                // Flushing here sends the changes now, so database errors surface inside this
                // write rather than later.
                await session.FlushAsync(cancellationToken).ConfigureAwait(false);
                return Result(stored);
            }, cancellationToken);
        }

        public Task<PatientCompactOperationResultDto> SoftDeletePatientCascadeAsync(Guid patientGuid, CancellationToken cancellationToken)
        {
            return TagAsync(patientGuid, true, cancellationToken);
        }

        public Task<PatientCompactOperationResultDto> SoftRestorePatientCascadeAsync(Guid patientGuid, CancellationToken cancellationToken = default)
        {
            return TagAsync(patientGuid, false, cancellationToken);
        }

        private async Task<PatientCompactOperationResultDto> TagAsync(Guid patientGuid, bool deleted, CancellationToken cancellationToken)
        {
            var key = await _sessionFactory.WriteAsync(async session =>
            {
                var patient = await PatientAsync(session, patientGuid, cancellationToken).ConfigureAwait(false);
                // Restoring clears the date as well, so a restored patient carries no deletion
                // date.
                patient.IsDeleted = deleted;
                patient.DeletionDate = deleted ? DateTime.Now : (DateTime?)null;
                // Only the key leaves the session; the media step and the re-read below work by
                // key.
                return patient.Key;
            }, cancellationToken).ConfigureAwait(false);

            // The media are tagged or untagged only after the patient write has returned, in
            // separate calls. If this step throws, the patient keeps its new state.
            if (deleted)
                await _mediaBaseDataService.AddDeletionTagForPatientMediaAsync(key, cancellationToken).ConfigureAwait(false);
            else
                await _mediaBaseDataService.RemoveDeletionTagForPatientMediaAsync(key, cancellationToken).ConfigureAwait(false);

            // A fresh read, so the result shows the patient after both steps.
            return Result(await _sessionFactory.ReadAsync(session => session.GetAsync<PatientCompactDto>(key, cancellationToken)).ConfigureAwait(false));
        }

        /// <summary>Removes the patient, its media records and their files, and its image; a key no patient has is no error.</summary>
        public async Task DeletePatientPermanentlyAsync(int patientId, CancellationToken cancellationToken = default)
        {
            var files = await _sessionFactory.WriteAsync(async session =>
            {
                var paths = new List<string>();
                // Media belong to the patient by key, so they are found even when the patient row
                // is already gone.
                var media = await session.CreateCriteria<MediaBaseDto>().Add(Restrictions.Eq(nameof(MediaBaseDto.PatientKey), patientId)).ListAsync<MediaBaseDto>(cancellationToken).ConfigureAwait(false);
                foreach (var medium in media)
                {
                    // Either path may be null or empty; those are skipped when the chunks are
                    // deleted.
                    paths.Add(medium.FilePath);
                    paths.Add(medium.PreviewFilePath);
                    await session.DeleteAsync(medium, cancellationToken).ConfigureAwait(false);
                }

                // GetAsync yields null for an unknown key, so a missing patient is no error and
                // only its media go.
                var patient = await session.GetAsync<PatientDto>(patientId, cancellationToken).ConfigureAwait(false);
                if (patient != null)
                {
                    paths.Add(patient.PicturePath);
                    await session.DeleteAsync(patient, cancellationToken).ConfigureAwait(false);
                }

                return paths;
            }, cancellationToken).ConfigureAwait(false);

            // Chunks are deleted only after WriteAsync has returned; if the write throws, no file
            // is touched.
            foreach (var path in files)
            {
                if (!string.IsNullOrEmpty(path))
                    _chunkRepository.DeleteChunk(path);
            }
        }

        /// <summary>The patient's folder on the media share.</summary>
        public async Task<PatientPDataPathOperationResultDto> GetPDataPathAsync(Guid patientGuid, CancellationToken cancellationToken)
        {
            // An unknown Guid throws ArgumentException.
            var patient = await _sessionFactory.ReadAsync(session => PatientAsync(session, patientGuid, cancellationToken)).ConfigureAwait(false);
            // The share's UNC root joined with the patient's relative folder.
            return new PatientPDataPathOperationResultDto { PDataPath = Path.Combine(_mediaShare.UncPath, patient.GetPatientPath()) };
        }

        /// <summary>Stores the image as the patient's image; without an image (null) the patient has none afterwards.</summary>
        public async Task SavePatientImageAsync(Guid patientGuid, Stream patientImage, CancellationToken cancellationToken)
        {
            var previous = await _sessionFactory.WriteAsync(async session =>
            {
                var patient = await PatientAsync(session, patientGuid, cancellationToken).ConfigureAwait(false);
                var old = patient.PicturePath;
                if (patientImage == null)
                {
                    // The old chunk is returned so it is deleted after the write.
                    patient.PicturePath = null;
                    return old;
                }

                // Always the same path for a patient; it is relative to the share.
                patient.PicturePath = patient.GetPatientPath() + "\\" + PatientImageName;
                // The chunk is written inside the write, before the patient record is saved.
                await _chunkRepository.SaveChunkAsync(patient.PicturePath, patientImage, cancellationToken).ConfigureAwait(false);
                // When the old path equals the new one, the chunk was just overwritten in place
                // and must not be deleted.
                return old == patient.PicturePath ? null : old;
            }, cancellationToken).ConfigureAwait(false);

            // Null or empty means there is nothing to delete.
            if (!string.IsNullOrEmpty(previous))
                _chunkRepository.DeleteChunk(previous);
        }

        public async Task<PatientImagePathInfoDto> TryGetPatientImagePathAsync(Guid patientGuid, CancellationToken cancellationToken = default)
        {
            var patient = await _sessionFactory.ReadAsync(session => PatientAsync(session, patientGuid, cancellationToken)).ConfigureAwait(false);
            // Null when the patient has no picture path; the chunk itself is not checked here.
            return string.IsNullOrEmpty(patient.PicturePath) ? null : new PatientImagePathInfoDto { Path = patient.PicturePath };
        }

        public async Task<Stream> TryLoadPatientImageAsync(Guid patientGuid, CancellationToken cancellationToken)
        {
            var path = await TryGetPatientImagePathAsync(patientGuid, cancellationToken).ConfigureAwait(false);
            // Null also when the record names a chunk that is not on the share.
            return path != null && _chunkRepository.Exists(path.Path) ? _chunkRepository.LoadChunk(path.Path) : null;
        }
    }
}
