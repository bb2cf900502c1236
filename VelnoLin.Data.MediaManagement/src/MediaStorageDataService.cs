using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using NHibernate;
using NHibernate.Criterion;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;

namespace VelnoLin.Data.MediaManagement
{
    /// <summary>
    /// Stores a medium as the media storage controller (074) receives it: its original file and optional preview in
    /// the chunk storage, at the medium's place (P_&lt;patient key&gt;\&lt;medium guid&gt;) with the files' extensions,
    /// and its record in the media tree (a medium without parent is its own root), pointing at those files.
    /// </summary>
    public class MediaStorageDataService : IMediaStorageDataService
    {
        public const string PreviewSuffix = ".preview";
        public const string PreviewImageExtension = ".png";

        private readonly IMediaBaseDataService _mediaBaseDataService;
        private readonly IChunkRepository _chunkRepository;
        private readonly IVirtualStorageLocationProvider _locationProvider;
        private readonly ISessionFactory _sessionFactory;

        public MediaStorageDataService(IMediaBaseDataService mediaBaseDataService, IChunkRepository chunkRepository,
            IVirtualStorageLocationProvider locationProvider, ISessionFactory sessionFactory)
        {
            _mediaBaseDataService = mediaBaseDataService ?? throw new ArgumentNullException(nameof(mediaBaseDataService));
            _chunkRepository = chunkRepository ?? throw new ArgumentNullException(nameof(chunkRepository));
            _locationProvider = locationProvider ?? throw new ArgumentNullException(nameof(locationProvider));
            _sessionFactory = sessionFactory ?? throw new ArgumentNullException(nameof(sessionFactory));
        }

        public async Task<MediaBaseDto> SaveAsync(IMediaStorageInfo mediaStorageDto, CancellationToken cancellationToken)
        {
            if (mediaStorageDto == null)
                throw new ArgumentNullException(nameof(mediaStorageDto));

            // The parts are read in the order the client sends them: the record, the original, the preview.
            var medium = await mediaStorageDto.GetMediaDtoAsync(cancellationToken).ConfigureAwait(false)
                         ?? throw new ArgumentException("The medium's record is missing.", nameof(mediaStorageDto));
            if (medium.Guid == Guid.Empty)
                medium.Guid = Guid.NewGuid();
            if (medium.RootNode == Guid.Empty && medium.Parent == null)
                medium.RootNode = medium.Guid;

            var location = _locationProvider.GetMediaVirtualStorageLocation(medium);

            var original = await mediaStorageDto.GetOriginalMediaAsync(cancellationToken).ConfigureAwait(false)
                           ?? throw new ArgumentException("The medium's file is missing.", nameof(mediaStorageDto));
            medium.FilePath = location + original.Extension;
            await _chunkRepository.SaveChunkAsync(medium.FilePath, original.Data, cancellationToken).ConfigureAwait(false);

            var preview = await mediaStorageDto.TryGetPreviewMediaAsync(cancellationToken).ConfigureAwait(false);
            if (preview != null)
            {
                medium.PreviewFilePath = location + PreviewSuffix + preview.Extension;
                await _chunkRepository.SaveChunkAsync(medium.PreviewFilePath, preview.Data, cancellationToken).ConfigureAwait(false);
            }

            return await _mediaBaseDataService.SaveAsync(medium, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Stores the PNG preview beside the medium's file (its place ends in ".preview.png") and records it; a medium
        /// without patient is placed under the patient of <paramref name="patientGuid"/>. Returns the preview's path.
        /// </summary>
        public async Task<string> SavePreviewImageAsync(Guid mediumGuid, Stream previewImageStream, Guid patientGuid, CancellationToken cancellationToken)
        {
            if (previewImageStream == null)
                throw new ArgumentNullException(nameof(previewImageStream));

            var medium = await _mediaBaseDataService.GetByGuidAsync(mediumGuid, cancellationToken).ConfigureAwait(false)
                         ?? throw new ArgumentException($"There is no medium with Guid '{mediumGuid}'.", nameof(mediumGuid));

            var place = new MediaBaseDto { Guid = medium.Guid, PatientKey = medium.PatientKey ?? PatientKey(patientGuid) };
            var path = _locationProvider.GetMediaVirtualStorageLocation(place) + PreviewSuffix + PreviewImageExtension;
            await _chunkRepository.SaveChunkAsync(path, previewImageStream, cancellationToken).ConfigureAwait(false);

            medium.PreviewFilePath = path;
            await _mediaBaseDataService.SaveAsync(medium, cancellationToken).ConfigureAwait(false);
            return path;
        }

        private int? PatientKey(Guid patientGuid)
        {
            if (patientGuid == Guid.Empty)
                return null;

            return _sessionFactory.Read(session => session.CreateCriteria<PatientDto>()
                .Add(Restrictions.Eq(nameof(PatientDto.Guid), patientGuid))
                .SetProjection(Projections.Id())
                .SetMaxResults(1)
                .UniqueResult<int?>());
        }
    }
}
