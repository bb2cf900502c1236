using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NHibernate;
using NHibernate.Criterion;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management;
using VelnoLin.Data.MediaManagement.Contracts;

namespace VelnoLin.Data.MediaManagement
{
    /// <summary>
    /// The media descriptors (the kinds of media), each stored once under its logical name.
    /// </summary>
    public class MediaBaseDescriptorDataService : NHibernateDataServiceBase<MediaBaseDescriptorDto>, IMediaBaseDescriptorDataService
    {
        public MediaBaseDescriptorDataService(ISessionFactory sessionFactory)
            : base(sessionFactory)
        {
        }

        protected override void Load(MediaBaseDescriptorDto dto)
        {
            NHibernateUtil.Initialize(dto.Localizations);
        }

        public IList<MediaBaseDescriptorDto> GetAll()
        {
            return Read(session => Loaded(Records(session).List<MediaBaseDescriptorDto>()));
        }

        public Task<IList<MediaBaseDescriptorDto>> GetAllAsync(CancellationToken cancellationToken)
        {
            return ReadAsync(async session => Loaded(await Records(session).ListAsync<MediaBaseDescriptorDto>(cancellationToken).ConfigureAwait(false)));
        }

        public MediaBaseDescriptorDto GetByLogicalName(string logicalName)
        {
            return Read(session => Loaded(ByLogicalName(session, logicalName).UniqueResult<MediaBaseDescriptorDto>()));
        }

        public Task<MediaBaseDescriptorDto> GetByLogicalNameAsync(string logicalName, CancellationToken cancellationToken)
        {
            return ReadAsync(async session => Loaded(await ByLogicalName(session, logicalName).UniqueResultAsync<MediaBaseDescriptorDto>(cancellationToken).ConfigureAwait(false)));
        }

        private static ICriteria ByLogicalName(ISession session, string logicalName)
        {
            if (string.IsNullOrEmpty(logicalName))
                throw new ArgumentException("The logical name is needed.", nameof(logicalName));

            return session.CreateCriteria<MediaBaseDescriptorDto>().Add(Restrictions.Eq(nameof(MediaBaseDescriptorDto.LogicalName), logicalName));
        }

        /// <summary>
        /// The stored descriptor that a record refers to: the one of its key, else the one of its logical name, else
        /// the descriptor given, stored now (media and orders name their descriptor by its logical name).
        /// </summary>
        public static MediaBaseDescriptorDto Stored(ISession session, MediaBaseDescriptorDto descriptor)
        {
            if (descriptor == null || descriptor.Key != 0)
                return descriptor;

            var stored = ByLogicalName(session, descriptor.LogicalName).UniqueResult<MediaBaseDescriptorDto>();
            if (stored != null)
                return stored;

            session.Save(descriptor);
            return descriptor;
        }
    }
}
