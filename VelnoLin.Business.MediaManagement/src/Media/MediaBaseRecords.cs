using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Business.MediaManagement.Media
{
    /// <summary>
    /// Reads of the stored media records that the media manager and the viewset services share: the
    /// records of a media tree (every record stored under one root), paged searches and the rules that
    /// tell a record's place in its tree.
    /// </summary>
    internal static class MediaBaseRecords
    {
        internal const int PageSize = 500;

        /// <summary>The guid of the tree root of the record; a root that names no root is its own root.</summary>
        internal static Guid RootGuidOf(MediaBaseDto dto)
        {
            return dto.RootNode != Guid.Empty ? dto.RootNode : dto.Guid;
        }

        internal static bool IsRoot(MediaBaseDto dto)
        {
            return !dto.Parent.HasValue || dto.Parent.Value == Guid.Empty || dto.Parent.Value == dto.Guid;
        }

        /// <summary>The stored key of the order: the model's own, else the stored order's of its guid; null if not stored.</summary>
        internal static int? OrderKeyOf(IOrderModel orderModel, IOrderDataService orderDataService)
        {
            return orderModel is IAccessOrderModelKey accessOrderModelKey
                ? accessOrderModelKey.Key
                : orderDataService.GetByGuid(orderModel.Guid)?.Key;
        }

        /// <summary>The records acquired for the order of that key, in the order they were stored.</summary>
        internal static List<MediaBaseDto> MediaOfOrder(IMediaBaseDataService dataService, int orderKey)
        {
            return (dataService.SearchMediaByOrderIds(new List<int> { orderKey }) ?? new List<MediaBaseDto>())
                .OrderBy(dto => dto.Key)
                .ToList();
        }

        /// <summary>True for the record of a viewset scan (a scan with a viewset descriptor).</summary>
        internal static bool IsViewsetScan(MediaBaseDto dto)
        {
            var descriptor = dto?.Descriptor;
            return descriptor != null && ViewsetHandlingSupporter.IsViewsetScan(descriptor.LogicalName, descriptor.Category);
        }

        /// <summary>Every record that matches the query, read page by page.</summary>
        internal static List<MediaBaseDto> SearchAll(IMediaBaseDataService dataService, QueryList query)
        {
            var result = new List<MediaBaseDto>();
            for (var pageIndex = 0; ; pageIndex++)
            {
                var page = dataService.SearchMediaBaseDtos(query, PageSize, pageIndex) ?? new List<MediaBaseDto>();
                result.AddRange(page);
                if (page.Count < PageSize)
                {
                    return result;
                }
            }
        }

        /// <summary>
        /// The records of the tree with the given root, the root first and the others in the order they
        /// were stored (by key).
        /// </summary>
        internal static List<MediaBaseDto> GetTree(IMediaBaseDataService dataService, Guid rootGuid)
        {
            var query = new AndQueryList();
            query.AddQueryEntry(nameof(MediaBaseDto.RootNode), rootGuid, QueryOperator.Equal);
            var records = SearchAll(dataService, query)
                .GroupBy(dto => dto.Guid)
                .Select(group => group.First())
                .ToList();

            if (records.All(dto => dto.Guid != rootGuid))
            {
                var root = dataService.GetByGuid(rootGuid);
                if (root != null)
                {
                    records.Add(root);
                }
            }

            return records
                .OrderBy(dto => dto.Guid == rootGuid ? 0 : 1)
                .ThenBy(dto => dto.Key)
                .ToList();
        }

        /// <summary>The record with the guid and the records below it in the tree (by their parents).</summary>
        internal static List<MediaBaseDto> SelfAndDescendants(IList<MediaBaseDto> tree, Guid guid)
        {
            var result = tree.Where(dto => dto.Guid == guid).Take(1).ToList();
            for (var index = 0; index < result.Count; index++)
            {
                var parentGuid = result[index].Guid;
                result.AddRange(tree.Where(dto => !IsRoot(dto) && dto.Parent == parentGuid && result.All(found => found.Guid != dto.Guid)));
            }
            return result;
        }

        /// <summary>The records above the record with the guid, nearest first.</summary>
        internal static List<MediaBaseDto> Ancestors(IList<MediaBaseDto> tree, Guid guid)
        {
            var result = new List<MediaBaseDto>();
            var current = tree.FirstOrDefault(dto => dto.Guid == guid);
            while (current != null && !IsRoot(current))
            {
                var parentGuid = current.Parent.Value;
                current = tree.FirstOrDefault(dto => dto.Guid == parentGuid);
                if (current == null || result.Contains(current))
                {
                    break;
                }
                result.Add(current);
            }
            return result;
        }

        /// <summary>Runs a call of the data service that only has an asynchronous form and waits for it.</summary>
        internal static void RunSynchronously(Func<CancellationToken, Task> call)
        {
            Task.Run(() => call(CancellationToken.None)).GetAwaiter().GetResult();
        }
    }
}
