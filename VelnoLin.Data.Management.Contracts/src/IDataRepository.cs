using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Data.Management.Contracts
{
    /// <summary>
    /// Reads and writes records of any DTO type.
    /// </summary>
    public interface IDataRepository
    {
        /// <summary>
        /// The records of type <typeparamref name="T"/> that match the query.
        /// </summary>
        IList<T> Search<T>(IQueryList queryList) where T : DtoBase;

        /// <summary>
        /// One page of the records that match the query; a page size of 0 means no limit, a page
        /// index of 0 no offset.
        /// </summary>
        IList<T> Search<T>(IQueryList queryList, int pageSize, int pageIndex) where T : DtoBase;

        /// <summary>
        /// Stores a new record and returns it as stored, with its key set.
        /// </summary>
        T Insert<T>(T dto) where T : DtoBase;

        /// <summary>
        /// Stores the record, inserting or updating it, and returns it as stored.
        /// </summary>
        T Save<T>(T dto) where T : DtoBase;

        void SaveAll<T>(IEnumerable<T> dtos) where T : DtoBase;

        /// <summary>
        /// Removes the record from the store.
        /// </summary>
        void Delete<T>(T dto) where T : DtoBase;

        /// <summary>
        /// Clears the deleted mark of the record with the given guid.
        /// </summary>
        void UndeleteDto<T>(Guid guid) where T : DtoBase;

        /// <summary>
        /// Runs the action in one transaction: all its writes are stored, or none when it throws.
        /// </summary>
        void InvokeInTransactionContext(Action action);
    }
}
