using System;
using System.Collections.Generic;
using NHibernate;
using NHibernate.Criterion;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management;
using VelnoLin.Data.MediaManagement.Contracts;

namespace VelnoLin.Data.MediaManagement
{
    /// <summary>
    /// The media sessions of the patients, each with its workspaces and their frames.
    /// </summary>
    public class MediaSessionDataService : NHibernateDataServiceBase<MediaSessionDto>, IMediaSessionDataService
    {
        public MediaSessionDataService(ISessionFactory sessionFactory)
            : base(sessionFactory)
        {
        }

        protected override void Load(MediaSessionDto dto)
        {
            // Workspaces and their frames are loaded now, while the session is open, so callers
            // can walk them after it closes.
            NHibernateUtil.Initialize(dto.MediaWorkspaceDtos);
            if (dto.MediaWorkspaceDtos == null)
                return;

            foreach (var workspace in dto.MediaWorkspaceDtos)
                NHibernateUtil.Initialize(workspace.MediaFrameDtos);
        }

        /// <summary>One page of the patient's sessions, the latest first; deleted ones only when asked for.</summary>
        public IList<MediaSessionDto> GetAllByPatientGuid(Guid patientGuid, int pageIndex, int pageSize, bool includeDeleted)
        {
            return Read(session =>
            {
                var criteria = session.CreateCriteria<MediaSessionDto>()
                    .Add(Restrictions.Eq(nameof(MediaSessionDto.PatientGuid), patientGuid))
                    .AddOrder(Order.Desc(nameof(MediaSessionDto.LastModified)))
                    .AddOrder(Order.Desc(nameof(MediaSessionDto.Key)));
                if (!includeDeleted)
                    criteria.Add(Restrictions.Eq(nameof(MediaSessionDto.IsDeleted), false));

                // Page takes the index before the size.
                return Loaded(Page(criteria, pageIndex, pageSize).List<MediaSessionDto>());
            });
        }
    }
}
