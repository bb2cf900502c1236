using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Proxy;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Services.Contracts.Base;

namespace VelnoLin.Data.Management
{
    /// <summary>
    /// The server's data service of one record type over NHibernate: each call works in a session of its own and
    /// returns detached records, with their collections loaded.
    /// </summary>
    public abstract class NHibernateDataServiceBase<TDto> : IDataServiceBase<TDto>
        where TDto : DtoBase
    {
        protected NHibernateDataServiceBase(ISessionFactory sessionFactory)
        {
            SessionFactory = sessionFactory ?? throw new ArgumentNullException(nameof(sessionFactory));
        }

        protected ISessionFactory SessionFactory { get; }

        /// <summary>Joins what a record refers to with the stored records before the record is stored.</summary>
        protected virtual void Prepare(ISession session, TDto dto)
        {
        }

        /// <summary>Loads what a record holds beyond its own columns before the session closes.</summary>
        protected virtual void Load(TDto dto)
        {
        }

        /// <summary>
        /// The record itself in place of a lazy reference's proxy (loaded now), so that it serializes as the record's type.
        /// </summary>
        protected static T Unproxied<T>(T entity)
            where T : class
        {
            return entity is INHibernateProxy proxy ? (T)proxy.HibernateLazyInitializer.GetImplementation() : entity;
        }

        protected TDto Loaded(TDto dto)
        {
            if (dto != null)
                Load(dto);
            return dto;
        }

        protected IList<TDto> Loaded(IList<TDto> dtos)
        {
            foreach (var dto in dtos)
                Load(dto);
            return dtos;
        }

        protected T Read<T>(Func<ISession, T> read) => SessionFactory.Read(read);

        protected Task<T> ReadAsync<T>(Func<ISession, Task<T>> read) => SessionFactory.ReadAsync(read);

        protected T Write<T>(Func<ISession, T> write) => SessionFactory.Write(write);

        protected Task<T> WriteAsync<T>(Func<ISession, Task<T>> write, CancellationToken cancellationToken) => SessionFactory.WriteAsync(write, cancellationToken);

        /// <summary>A criteria query over the records, in key order.</summary>
        protected static ICriteria Records(ISession session)
        {
            return session.CreateCriteria<TDto>().AddOrder(Order.Asc(nameof(DtoBase.Key)));
        }

        /// <summary>One page of the records; a page size of 0 is every matching record (page index 0).</summary>
        protected static ICriteria Page(ICriteria criteria, int pageIndex, int pageSize)
        {
            if (pageIndex < 0)
                throw new ArgumentOutOfRangeException(nameof(pageIndex), "The page index counts from 0.");
            if (pageSize < 0)
                throw new ArgumentOutOfRangeException(nameof(pageSize), "A page size is 0 (no limit) or more.");

            var first = (long)pageIndex * pageSize;
            if (first > int.MaxValue)
                return criteria.SetFirstResult(int.MaxValue).SetMaxResults(0);

            criteria.SetFirstResult((int)first);
            if (pageSize != 0 && pageSize != int.MaxValue)
                criteria.SetMaxResults(pageSize);
            return criteria;
        }

        public List<TDto> GetAll(int pageIndex, int pageSize)
        {
            return Read(session => Loaded(Page(Records(session), pageIndex, pageSize).List<TDto>())).ToList();
        }

        public async Task<List<TDto>> GetAllAsync(int pageIndex, int pageSize, CancellationToken cancellationToken)
        {
            var dtos = await ReadAsync(async session => Loaded(await Page(Records(session), pageIndex, pageSize).ListAsync<TDto>(cancellationToken).ConfigureAwait(false))).ConfigureAwait(false);
            return dtos.ToList();
        }

        public TDto GetByKey(int key)
        {
            return Read(session => Loaded(session.Get<TDto>(key)));
        }

        public Task<TDto> GetByKeyAsync(int key, CancellationToken cancellationToken)
        {
            return ReadAsync(async session => Loaded(await session.GetAsync<TDto>(key, cancellationToken).ConfigureAwait(false)));
        }

        public TDto GetByGuid(Guid guid)
        {
            return Read(session => Loaded(ByGuid(session, guid).UniqueResult<TDto>()));
        }

        public Task<TDto> GetByGuidAsync(Guid guid, CancellationToken cancellationToken)
        {
            return ReadAsync(async session => Loaded(await ByGuid(session, guid).UniqueResultAsync<TDto>(cancellationToken).ConfigureAwait(false)));
        }

        private static ICriteria ByGuid(ISession session, Guid guid)
        {
            return session.CreateCriteria<TDto>().Add(Restrictions.Eq("Guid", guid)).SetMaxResults(1);
        }

        /// <summary>
        /// Inserts a record without a key (0) and updates one with a key; returns the record as stored.
        /// </summary>
        public TDto Save(TDto item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            return Write(session =>
            {
                Prepare(session, item);
                var stored = session.Store(item);
                session.Flush();
                return Loaded(stored);
            });
        }

        public Task<TDto> SaveAsync(TDto item, CancellationToken cancellationToken)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            return WriteAsync(async session =>
            {
                Prepare(session, item);
                var stored = await session.StoreAsync(item, cancellationToken).ConfigureAwait(false);
                await session.FlushAsync(cancellationToken).ConfigureAwait(false);
                return Loaded(stored);
            }, cancellationToken);
        }

        /// <summary>Deletes the record of the key; a key that no record has is no error.</summary>
        public void Delete(int key)
        {
            Write(session =>
            {
                var dto = session.Get<TDto>(key);
                if (dto != null)
                    session.Delete(dto);
                return dto;
            });
        }

        public Task DeleteAsync(int key, CancellationToken cancellationToken)
        {
            return WriteAsync(async session =>
            {
                var dto = await session.GetAsync<TDto>(key, cancellationToken).ConfigureAwait(false);
                if (dto != null)
                    await session.DeleteAsync(dto, cancellationToken).ConfigureAwait(false);
                return dto;
            }, cancellationToken);
        }
    }
}
