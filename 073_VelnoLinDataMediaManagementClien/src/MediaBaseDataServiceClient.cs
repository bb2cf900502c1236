/*
 * Exposes the media base data service as a client: each operation comes as a blocking method and
 * an async method, and the blocking one runs the async one to completion through
 * AsyncExtensions.CallSynchronous. The async methods hold no logic of their own and forward to
 * request helpers such as AddDeletionTagByMediaIdAsync, GetCountByPatientId and SearchAsync, or to
 * same-named overloads that take a cancellation token. The only state is the service name fixed at
 * construction; everything else lives in DataServiceClientBase, which receives the configuration
 * and logger.
 */
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.ServiceModels;
using VelnoLin.Data.Services.Client;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.WebApi;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Data.MediaManagement.Client
{
	public partial class MediaBaseDataServiceClient : DataServiceClientBase<MediaBaseDto>, IMediaBaseDataService, IDataServiceBase<MediaBaseDto>
	{
		/// <summary>
		/// Set once in the constructor and returned unchanged by the ServiceName override, so every
		/// instance reports the same name.
		/// </summary>
		private readonly string _serviceName;

		public MediaBaseDataServiceClient(IClientConfiguration configuration, ILoggerService loggerService)
		: base(configuration, loggerService)
		{
			_serviceName = "MediaBaseDataService";
		}

		public override string ServiceName
								{
			get { return _serviceName; }
		}

								/// <summary>
								/// Blocks the calling thread until AddDeletionTagAsync finishes;
								/// the default token means a blocking caller cannot cancel the
								/// request.
								/// </summary>
								public void AddDeletionTag(int mediumId, string stationId, int userId)
		{
			AsyncExtensions.CallSynchronous<int>(AddDeletionTagAsync, mediumId, default);
		}

		/// <summary>
		/// Deletion tags are added per medium here and per patient in
		/// AddDeletionTagForPatientMediaAsync, mapping to the by-media-id and by-patient-id helpers
		/// respectively.
		/// </summary>
		public Task AddDeletionTagAsync(int mediumId, CancellationToken cancellationToken)
			=> AddDeletionTagByMediaIdAsync(mediumId, cancellationToken);

		public Task AddDeletionTagForPatientMediaAsync(int patientId, CancellationToken cancellationToken)
			=> AddDeletionTagByPatientIdAsync(patientId, cancellationToken);

		public void AddDeletionTagForPatientMedia(int patientId)
		{
			AsyncExtensions.CallSynchronous<int>(AddDeletionTagForPatientMediaAsync, patientId, default);
		}

		public bool DoesMediumExist(QueryList predicate)
		{
			return AsyncExtensions.CallSynchronous<QueryList, bool>(DoesMediumExistAsync, predicate, default);
		}

		/// <summary>
		/// The call binds to the two-argument DoesMediumExist overload that takes the token and
		/// returns a Task, not to the one-argument blocking method above, so the two do not call
		/// each other in a loop.
		/// </summary>
		public Task<bool> DoesMediumExistAsync(QueryList predicate, CancellationToken cancellationToken = default)
			=> DoesMediumExist(predicate, cancellationToken);

		public IEnumerable<Guid> GetGuids(QueryList predicate)
		{
			return AsyncExtensions.CallSynchronous<QueryList, IEnumerable<Guid>>(GetGuidsAsync, predicate, default);
		}

		/// <summary>
		/// The same overload rule holds here and in GetIdsAsync, RemoveDeletionTagAsync,
		/// RemoveDeletionTagForPatientMediaAsync and TryGetOrderIdByGuidAsync: the token-taking
		/// overload is chosen.
		/// </summary>
		public Task<IEnumerable<Guid>> GetGuidsAsync(QueryList predicate, CancellationToken cancellationToken = default)
			=> GetGuids(predicate, cancellationToken);

		public IEnumerable<int> GetIds(QueryList predicate)
		{
			return AsyncExtensions.CallSynchronous<QueryList, IEnumerable<int>>(GetIdsAsync, predicate, default);
		}

		public Task<IEnumerable<int>> GetIdsAsync(QueryList predicate, CancellationToken cancellationToken = default)
			=> GetIds(predicate, cancellationToken);

		/// <summary>
		/// The patient's media count comes straight from GetCountByPatientId; GetPatientMediaCount
		/// below only waits for it.
		/// </summary>
		public Task<int> GetPatientMediaCountAsync(int patientId, CancellationToken cancellationToken)
			=> GetCountByPatientId(patientId, cancellationToken);

		public int GetPatientMediaCount(int patientId)
		{
			return AsyncExtensions.CallSynchronous<int, int>(GetPatientMediaCountAsync, patientId, default);
		}

		public void RemoveDeletionTag(int mediumId)
		{
			AsyncExtensions.CallSynchronous<int>(RemoveDeletionTagAsync, mediumId, default);
		}

		public Task RemoveDeletionTagAsync(int mediumId, CancellationToken cancellationToken)
			=> RemoveDeletionTag(mediumId, cancellationToken);

		public void RemoveDeletionTagForPatientMedia(int patientId)
		{
			AsyncExtensions.CallSynchronous<int>(RemoveDeletionTagForPatientMediaAsync, patientId, default);
		}

		public Task RemoveDeletionTagForPatientMediaAsync(int patientId, CancellationToken cancellationToken)
			=> RemoveDeletionTagForPatientMedia(patientId, cancellationToken);

		/// <summary>
		/// The interface's calls go to the routes of the media base controller (074) through the requests of this
		/// client's other pieces; pageIndex counts from 0.
		/// </summary>
		public IList<MediaBaseDto> SearchMediaBaseDtos(QueryList queryList, int pageSize, int pageIndex)
			=> AsyncExtensions.CallSynchronous<QueryList, int, int, IList<MediaBaseDto>>(SearchMediaBaseDtosAsync, queryList, pageSize, pageIndex, default);

		/// <summary>
		/// The paging values and token are forwarded to SearchAsync from the base search support
		/// without any range check, so a negative size or index reaches the request unchanged.
		/// </summary>
		public Task<IList<MediaBaseDto>> SearchMediaBaseDtosAsync(QueryList queryList, int pageSize, int pageIndex, CancellationToken cancellationToken)
			=> SearchAsync(queryList, pageIndex, pageSize, cancellationToken);

		public IList<MediaBaseDto> SearchMediaByOrderIds(IList<int> orderKeys)
		{
			return AsyncExtensions.CallSynchronous<IList<int>, IList<MediaBaseDto>>(SearchMediaByOrderIdsAsync, orderKeys, default);
		}

		/// <summary>
		/// The order key list is handed to SearchByOrderKeysAsync as given, with no filtering of
		/// duplicates or empty lists.
		/// </summary>
		public Task<IList<MediaBaseDto>> SearchMediaByOrderIdsAsync(IList<int> orderKeys, CancellationToken cancellationToken)
			=> SearchByOrderKeysAsync(orderKeys, cancellationToken);

		/// <summary>
		/// The nullable result of TryGetOrderIdByGuidAsync is passed back to the caller as it
		/// stands.
		/// </summary>
		public int? TryGetOrderIdByGuid(Guid mediumGuid)
		{
			return AsyncExtensions.CallSynchronous<Guid, int?>(TryGetOrderIdByGuidAsync, mediumGuid, default);
		}

		public Task<int?> TryGetOrderIdByGuidAsync(Guid mediumGuid, CancellationToken cancellationToken = default)
			=> TryGetOrderIdByGuid(mediumGuid, cancellationToken);
	}
}
