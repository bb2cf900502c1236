using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Services.Contracts.Base
{
    /// <summary>
    /// Reads, stores and deletes the records of one type, synchronously or asynchronously.
    /// </summary>
    public interface IDataServiceBase<TDto>
        where TDto : DtoBase
    {
        /// <summary>
        /// One page of the records; pageIndex counts from 0.
        /// </summary>
        Task<List<TDto>> GetAllAsync(int pageIndex, int pageSize, CancellationToken cancellationToken);

        Task<TDto> GetByGuidAsync(Guid guid, CancellationToken cancellationToken);

        Task<TDto> GetByKeyAsync(int key, CancellationToken cancellationToken);

        /// <summary>
        /// Stores the record and returns it as stored, with its key set.
        /// </summary>
        Task<TDto> SaveAsync(TDto item, CancellationToken cancellationToken);

        Task DeleteAsync(int key, CancellationToken cancellationToken);

        List<TDto> GetAll(int pageIndex, int pageSize);

        TDto GetByGuid(Guid guid);

        TDto Save(TDto item);

        void Delete(int key);

        TDto GetByKey(int key);
    }
}
