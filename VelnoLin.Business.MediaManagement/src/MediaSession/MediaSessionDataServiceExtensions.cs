using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;

namespace VelnoLin.Business.MediaManagement.MediaSession
{
    /// <summary>
    /// Reading and storing sessions through <see cref="IMediaSessionDataService"/>.
    /// </summary>
    internal static class MediaSessionDataServiceExtensions
    {
        private const int PageSize = 100;

        /// <summary>
        /// All sessions of the patient, read page by page.
        /// </summary>
        public static List<MediaSessionDto> GetAllByPatientGuid(this IMediaSessionDataService dataService, Guid patientGuid, bool includeDeleted)
        {
            var sessions = new List<MediaSessionDto>();
            for (var pageIndex = 0; ; pageIndex++)
            {
                var page = dataService.GetAllByPatientGuid(patientGuid, pageIndex, PageSize, includeDeleted);
                if (page == null)
                {
                    break;
                }

                sessions.AddRange(page);
                if (page.Count < PageSize)
                {
                    break;
                }
            }

            return sessions;
        }

        /// <summary>
        /// Stores the session with its workspaces and returns it as stored (keys set).
        /// </summary>
        public static MediaSessionDto SaveSession(this IMediaSessionDataService dataService, MediaSessionDto session)
        {
            return dataService.Save(session) ?? session;
        }
    }
}
