using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Data.Dto;

namespace VelnoLin.Business.MediaManagement.Contracts.LoadSave
{
    /// <summary>
    /// Reads a volume of its file type.
    /// </summary>
    public interface IVolumeLoader
    {
        string SupportedFileType { get; }

        void Load(IVolumeModel volumeModel);

        /// <summary>
        /// Unlike Load, this form also takes the stored dto and a token for cancelling.
        /// </summary>
        Task LoadAsync(MediaBaseDto mediaBaseDto, IVolumeModel volumeModel, CancellationToken cancellationToken);
    }
}
