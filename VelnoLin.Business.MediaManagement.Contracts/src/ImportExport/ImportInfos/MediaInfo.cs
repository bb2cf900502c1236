using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
    /// <summary>
    /// What a file importer found in a file: the medium to import, its metadata and its child media.
    /// </summary>
    public sealed class MediaInfo : IDisposable
    {
        public delegate MediaLoadResult CreateImportedMediaModel(IMediaFactory mediaFactory, Func<IProgressSequence> progressSequenceFactory, INewMediaBaseModel parent);

        public delegate ICadCamCaseModel LoadCadCamCaseModelDelegate(IMediaFactory mediaFactory);

        public delegate void UpdateCadCamCaseDelegate(ICadCamEditorResult cadCamEditorResult);

        public MediaInfo(CreateImportedMediaModel importFactory, string filepath, string descriptorLogicalName, DateTime? creationDate, long calculatedMemorySize, string importHash, PreviewImageImportInfo mediaPreviewImage, PatientImportInfo? patientInfo, bool isContainer = false)
        {
            ImportFactory = importFactory;
            Filepath = filepath;
            DescriptorLogicalName = descriptorLogicalName;
            CreationDate = creationDate;
            CalculatedMemorySize = calculatedMemorySize;
            ImportHash = importHash;
            MediaPreviewImage = mediaPreviewImage;
            PatientInfo = patientInfo;
            IsContainer = isContainer;
            IsValidMedia = true;
        }

        private MediaInfo(string errorMessage, string filepath)
        {
            Filepath = filepath;
            ErrorMessage = errorMessage;
            IsValidMedia = false;
        }

        /// <summary>
        /// An entry for a file that cannot be imported; <see cref="IsValidMedia"/> is false.
        /// </summary>
        public static MediaInfo Fail(string errorMessage, string filepath) => new MediaInfo(errorMessage, filepath);

        public CreateImportedMediaModel ImportFactory { get; }

        public string Filepath { get; }

        public string DescriptorLogicalName { get; }

        public DateTime? CreationDate { get; set; }

        public long CalculatedMemorySize { get; }

        public string ImportHash { get; }

        public PreviewImageImportInfo MediaPreviewImage { get; }

        public PatientImportInfo? PatientInfo { get; set; }

        /// <summary>
        /// True for an entry that only groups its children; a container itself is not imported.
        /// </summary>
        public bool IsContainer { get; }

        public bool IsValidMedia { get; }

        /// <summary>
        /// Why the file cannot be imported; null for valid media.
        /// </summary>
        public string ErrorMessage { get; }

        public Guid? TopLevelGuid { get; set; }

        public string Identifier { get; set; }

        public IReadOnlyCollection<Guid> ContainedGuids { get; set; } = new Guid[0];

        public MediaDescriptorImportInfo? MediaDescriptorImportInfo { get; set; }

        public LoadCadCamCaseModelDelegate LoadCadCamCase { get; set; }

        public UpdateCadCamCaseDelegate UpdateCadCamCase { get; set; }

        public Func<IMediaFactory, Func<IProgressSequence>, IVolumeModel> LoadThirdPartyVolume { get; set; }

        public List<MediaInfo> Children { get; } = new List<MediaInfo>();

        /// <summary>
        /// This entry followed by all its descendants, depth first.
        /// </summary>
        public IEnumerable<MediaInfo> GetSelfAndAllChildren()
        {
            yield return this;
            foreach (var descendant in Children.SelectMany(child => child.GetSelfAndAllChildren()))
                yield return descendant;
        }

        /// <summary>
        /// Releases the preview image stream of this entry and of all its children.
        /// </summary>
        public void Dispose()
        {
            MediaPreviewImage?.MediaPreviewImage?.Dispose();
            foreach (var child in Children)
                child.Dispose();
        }
    }
}
