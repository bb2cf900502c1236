/*
 * Extension helpers for the device management layer that soft-delete DTOs with a flag and
 * timestamp, filter deleted or inactive records either in memory or as query entries, build HTTP
 * error exceptions for API controllers and extend query lists. Each query-list helper returns the
 * list it was given, so calls can be chained. Search starts a new AndQueryList, adds the
 * deleted/inactive criteria and hands it to the repository.
 */
using VelnoLin.Api.DeviceService.V3.Types;
using VelnoLin.Data.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Data.Management.Contracts;

namespace VelnoLin.Data.DeviceManagement.V3
{
    internal static class Extensions
    {
        public static void MarkAsDeleted(this DtoStandardBase dto)
        {
            // Deletion is recorded in two fields, with a local-time timestamp; Undelete clears
            // both so the pair stays consistent.
            dto.IsDeleted = true;
            dto.DeletionDate = DateTime.Now;
        }

        public static void Undelete(this DtoStandardBase dto)
        {
            dto.DeletionDate = null;
            dto.IsDeleted = false;
        }

        public static IEnumerable<T> FilterDeleted<T>(this IEnumerable<T> instances, bool includeDeleted) where T : DtoStandardBase
        {
            // With includeDeleted true every item passes; otherwise only items whose IsDeleted is
            // false remain.
            return instances.Where(instance => includeDeleted || instance.IsDeleted == false);
        }

        public static IEnumerable<T> FilterDeletedAndInactive<T>(this IEnumerable<T> instances, bool includeDeleted, bool includeInactive) where T : ActiveDtoStandardBase
        {
            // Both tests must pass: with includeDeleted false and includeInactive true, an
            // inactive item is kept but a deleted one is dropped.
            return instances.Where(instance => (includeDeleted || instance.IsDeleted == false) && (includeInactive || instance.IsActive == true));
        }

        public static Exception HttpException(this ApiController apiController, HttpStatusCode statusCode, string message)
        {
            var httpResponseMessage = new HttpResponseMessage(statusCode);
            httpResponseMessage.Content = new StringContent(message);
            // The exception is returned, not thrown, so callers write throw
            // this.HttpException(...) and the compiler sees the branch end.
            return new HttpResponseException(httpResponseMessage);
        }


        public static QueryList AddAndQueryEntryIfFilterValueNotNull<TType>(this QueryList queryList, TType filterValue, string targetPropertyName, QueryOperator queryOperator = QueryOperator.Like)
        {
            // A non-nullable value type is never null here, so such a value is always added; only
            // null references or empty nullables are skipped.
            if (filterValue == null) return queryList;
            queryList.AddQueryEntry(targetPropertyName, filterValue, queryOperator);
            return queryList;
        }

        public static IQueryList AddIncludeDeletedAndInactiveFilterCriteria(this IQueryList queryList, bool includeDeleted, bool includeInactive)
        {
            // A true flag adds no entry at all, so with both flags true the query is not
            // restricted by deletion or activity.
            if (!includeDeleted)
            {
                queryList.AddQueryEntry("IsDeleted", false, QueryOperator.Equal);
            }

            if (!includeInactive)
            {
                queryList.AddQueryEntry("IsActive", true, QueryOperator.Equal);
            }

            return queryList;
        }

        public static IQueryList AddIncludeDeletedFilterCriteria(this IQueryList queryList, bool includeDeleted)
        {
            if (!includeDeleted)
            {
                queryList.AddQueryEntry("IsDeleted", false, QueryOperator.Equal);
            }

            return queryList;
        }

        /// <summary>
        /// Hands the value on to the function, so a lookup can continue a call chain.
        /// </summary>
        public static TResult Into<T, TResult>(this T value, Func<T, TResult> function) => function(value);

        public static IList<T> Search<T>(this IDataRepository dataRepository, bool includeDeleted, bool includeInactive) where T : DtoBase
        {
            // The query list is built per call, so criteria never leak between searches.
            return dataRepository.Search<T>(new AndQueryList().AddIncludeDeletedAndInactiveFilterCriteria(includeDeleted, includeInactive));
        }
    }
}
