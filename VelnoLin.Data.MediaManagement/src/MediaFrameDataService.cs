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
    /// The media frames (a medium shown in a workspace), found by their medium.
    /// </summary>
    public class MediaFrameDataService : NHibernateDataServiceBase<MediaFrameDto>, IMediaFrameDataService
    {
        public MediaFrameDataService(ISessionFactory sessionFactory)
            : base(sessionFactory)
        {
        }

        public IList<MediaFrameDto> GetMediaFramesByMediaBaseGuid(Guid mediaBaseGuid)
        {
            return Read(session => session.CreateCriteria<MediaFrameDto>()
                .Add(Restrictions.Eq(nameof(MediaFrameDto.MediaBaseGuid), mediaBaseGuid))
                .AddOrder(Order.Asc(nameof(MediaFrameDto.Key)))
                .List<MediaFrameDto>());
        }
    }

    /// <summary>
    /// The media workspaces (deleted with their frames).
    /// </summary>
    public class MediaWorkspaceDataService : NHibernateDataServiceBase<MediaWorkspaceDto>, IMediaWorkspaceDataService
    {
        public MediaWorkspaceDataService(ISessionFactory sessionFactory)
            : base(sessionFactory)
        {
        }

        protected override void Load(MediaWorkspaceDto dto)
        {
            NHibernateUtil.Initialize(dto.MediaFrameDtos);
        }
    }

    /// <summary>
    /// The media summaries' service, which the media summary controller (074) takes; its contract has no calls yet.
    /// </summary>
    public class MediaSummaryDataService : IMediaSummaryDataService
    {
    }
}
