using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.Contracts.Base;

namespace VelnoLin.Data.MediaManagement.Contracts
{
    /// <summary>
    /// Stores the media descriptors and finds them by their logical names.
    /// </summary>
    public interface IMediaBaseDescriptorDataService : IDataServiceBase<MediaBaseDescriptorDto>
    {
        /// <summary>
        /// Every stored descriptor, with its localizations.
        /// </summary>
        Task<IList<MediaBaseDescriptorDto>> GetAllAsync(CancellationToken cancellationToken);

        IList<MediaBaseDescriptorDto> GetAll();

        /// <summary>
        /// The descriptor of the logical name, with its localizations, or null when there is none.
        /// </summary>
        Task<MediaBaseDescriptorDto> GetByLogicalNameAsync(string logicalName, CancellationToken cancellationToken);

        MediaBaseDescriptorDto GetByLogicalName(string logicalName);
    }
}
