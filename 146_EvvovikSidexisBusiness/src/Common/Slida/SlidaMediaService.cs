using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Evvovik.Sidexis.SlidaCore.TokenCommon;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.UserManagement.Contracts;

namespace Evvovik.Sidexis.Business.Common.Slida
{
    /// <summary>
    /// The station's media for the SLIDA tokens: an image number is the medium's database key.
    /// </summary>
    public class SlidaMediaService : ISlidaMediaService
    {
        private readonly IMediaManager _mediaManager;
        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly IFindingManager _findingManager;
        private readonly Func<IFindingModel> _findingFactory;
        private readonly CachedUserManager _userManager;

        public SlidaMediaService(IMediaManager mediaManager, IMediaSessionManager mediaSessionManager, IFindingManager findingManager,
            Func<IFindingModel> findingFactory, IUserManager userManager)
        {
            _mediaManager = mediaManager;
            _mediaSessionManager = mediaSessionManager;
            _findingManager = findingManager;
            _findingFactory = findingFactory;
            _userManager = new CachedUserManager(userManager);
        }

        public Guid TryGetMediaGuid(string imageNumber)
        {
            return GetMediaGuidList(new List<string> { imageNumber }).FirstOrDefault();
        }

        public List<Guid> GetMediaGuidList(List<string> imageNumbers)
        {
            var mediaKeys = imageNumbers
                .Select(imageNumber => int.TryParse(imageNumber, out var mediaKey) ? mediaKey : 0)
                .Where(mediaKey => mediaKey > 0 && _mediaManager.DoesMediumExist(mediaKey));
            return _mediaManager.GetGuidsByKeys(mediaKeys).ToList();
        }

        public bool IsAnyWorkspaceActive()
        {
            return _mediaSessionManager.CurrentMediaSession?.CurrentMediaWorkspace != null;
        }

        /// <summary>
        /// Stores each finding for the medium, written by the doctor of the name (found, or created when there is
        /// none).
        /// </summary>
        public void FindOrCreateDoctorAndPersistFindingForMedia(string doctorName, string[] findings, string imageNumber)
        {
            var medium = _mediaManager.GetMediaModel<IMediaBaseModel>(TryGetMediaGuid(imageNumber));
            var doctor = string.IsNullOrWhiteSpace(doctorName) ? null : _userManager.FindOrCreateDoctor(doctorName);
            _findingManager.SaveFindings(findings.Select(description =>
            {
                var finding = _findingFactory();
                finding.Description = description;
                finding.ResponsibleDoctor = doctor;
                finding.AssociatedMediaBaseModel = medium;
                finding.CreationTimeStamp = DateTime.Now;
                return finding;
            }).ToList());
        }
    }
}
