using System;
using System.Threading;
using System.Threading.Tasks;
using NHibernate;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Management
{
    /// <summary>
    /// How the server's data services store a record in a session.
    /// </summary>
    public static class RecordSessionExtensions
    {
        /// <summary>
        /// Inserts a record without a key (0), giving a standard record without a Guid a new one, and merges a record
        /// with a key; returns the record as stored.
        /// </summary>
        public static T Store<T>(this ISession session, T dto) where T : DtoBase
        {
            if (dto.Key != 0)
                return session.Merge(dto);

            AssignGuid(dto);
            session.Save(dto);
            return dto;
        }

        /// <inheritdoc cref="Store{T}"/>
        public static async Task<T> StoreAsync<T>(this ISession session, T dto, CancellationToken cancellationToken) where T : DtoBase
        {
            if (dto.Key != 0)
                return await session.MergeAsync(dto, cancellationToken).ConfigureAwait(false);

            AssignGuid(dto);
            await session.SaveAsync(dto, cancellationToken).ConfigureAwait(false);
            return dto;
        }

        private static void AssignGuid(DtoBase dto)
        {
            if (dto is DtoStandardBase standard && standard.Guid == Guid.Empty)
                standard.Guid = Guid.NewGuid();
        }
    }
}
