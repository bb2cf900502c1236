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
	/// <summary>
	/// HTTP client for the media base data service. Each operation has an async form that sends the
	/// request, and a blocking form that runs the async form through
	/// AsyncExtensions.CallSynchronous.
	/// </summary>
	public partial class MediaBaseDataServiceClient : DataServiceClientBase<MediaBaseDto>, IMediaBaseDataService, IDataServiceBase<MediaBaseDto>
	{
		private readonly string _serviceName;

		public MediaBaseDataServiceClient(IClientConfiguration configuration, ILoggerService loggerService)
		: base(configuration, loggerService)
		{
			// Returned by ServiceName for the base class.
			_serviceName = "MediaBaseDataService";
		}

		public override string ServiceName
								{
			get { return _serviceName; }
		}

								public void AddDeletionTag(int mediumId, string stationId, int userId)
		{
			// The blocking form passes the default token, so the call cannot be cancelled.
			AsyncExtensions.CallSynchronous<int>(AddDeletionTagAsync, mediumId, default);
		}

		/// <summary>
		/// Fire-and-forget from the caller's view: the response body is not read.
		/// </summary>
		public async Task AddDeletionTagAsync(int mediumId, CancellationToken cancellationToken)
		{
			var request = new HttpRequestMessage(HttpMethod.Post, $"{_baseAddress}/mediaBaseDataService/addDeletionTag/{mediumId}");

			var response = await _httpClient.SendWithRetryAsync(request, cancellationToken).ConfigureAwait(false);
		}

		/// <summary>
		/// Tags every medium of the patient in one request rather than one request per medium.
		/// </summary>
		public async Task AddDeletionTagForPatientMediaAsync(int patientId, CancellationToken cancellationToken)
		{
			var request = new HttpRequestMessage(HttpMethod.Post, $"{_baseAddress}/mediaBaseDataService/patient/{patientId}/addDeletionTag");

			var response = await _httpClient.SendWithRetryAsync(request, cancellationToken).ConfigureAwait(false);
		}

		public void AddDeletionTagForPatientMedia(int patientId)
		{
			// The blocking form passes the default token, so the call cannot be cancelled.
			AsyncExtensions.CallSynchronous<int>(AddDeletionTagForPatientMediaAsync, patientId, default);
		}

		public bool DoesMediumExist(QueryList predicate)
		{
			var result = AsyncExtensions.CallSynchronous<QueryList, bool>(DoesMediumExistAsync, predicate, default);

			return result;
		}

		public async Task<bool> DoesMediumExistAsync(QueryList predicate, CancellationToken cancellationToken = default)
		{
			// The query list goes out as UTF-8 text of its byte form. EscapeDataString then
			// encodes characters such as '&', '=' and spaces, so they cannot split or end the
			// stringPredicate parameter.
			var stringPredicates = Encoding.UTF8.GetString(predicate.ToByteArray());

			var request = new HttpRequestMessage(HttpMethod.Post, $"{_baseAddress}/mediaBaseDataService/doesMediumExist?stringPredicate={Uri.EscapeDataString(stringPredicates)}");

			var result = await _httpClient.SendWithRetryAsync(request, cancellationToken).ConfigureAwait(false);

			var responseString = await result.Content.ReadAsStringAsync().ConfigureAwait(false);

			return JsonConvert.DeserializeObject<bool>(responseString);
		}

		public IEnumerable<Guid> GetGuids(QueryList predicate)
		{
			var result = AsyncExtensions.CallSynchronous<QueryList, IEnumerable<Guid>>(GetGuidsAsync, predicate, default);

			return result;
		}

		public async Task<IEnumerable<Guid>> GetGuidsAsync(QueryList predicate, CancellationToken cancellationToken = default)
		{
			var responseList = new List<Guid>();
			// Encoded the same way as in DoesMediumExistAsync, so the server reads both parameters
			// alike.
			var stringPredicates = Encoding.UTF8.GetString(predicate.ToByteArray());

			var request = new HttpRequestMessage(HttpMethod.Post, $"{_baseAddress}/mediaBaseDataService/getByGuids?stringPredicate={Uri.EscapeDataString(stringPredicates)}");

			var response = await _httpClient.SendWithRetryAsync(request, cancellationToken).ConfigureAwait(false);

			var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

			var responseObject = JsonConvert.DeserializeObject<List<Guid>>(responseString);

			// A body of "null" deserializes to null. Returning the empty list in that case means
			// callers never get null from this method.
			if (responseObject is not null)
			{
				return responseObject;
			}

			return responseList;
		}

		public IEnumerable<int> GetIds(QueryList predicate)
		{
			var result = AsyncExtensions.CallSynchronous<QueryList, IEnumerable<int>>(GetIdsAsync, predicate, default);

			return result;
		}

		public async Task<IEnumerable<int>> GetIdsAsync(QueryList predicate, CancellationToken cancellationToken = default)
		{
			var responseList = new List<int>();
			// Encoded the same way as in DoesMediumExistAsync, so the server reads both parameters
			// alike.
			var stringPredicates = Encoding.UTF8.GetString(predicate.ToByteArray());

			var request = new HttpRequestMessage(HttpMethod.Post, $"{_baseAddress}/mediaBaseDataService/getByIds?stringPredicate={Uri.EscapeDataString(stringPredicates)}");

			var response = await _httpClient.SendWithRetryAsync(request, cancellationToken).ConfigureAwait(false);

			var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

			var responseObject = JsonConvert.DeserializeObject<List<int>>(responseString);

			// As in GetGuidsAsync, a null result becomes an empty list, so callers never get null.
			if (responseObject is not null)
			{
				return responseObject;
			}

			return responseList;
		}

		public async Task<int> GetPatientMediaCountAsync(int patientId, CancellationToken cancellationToken)
		{
			var request = new HttpRequestMessage(HttpMethod.Post, $"{_baseAddress}/mediaBaseDataService/patient/{patientId}/mediaCount");

			var response = await _httpClient.SendWithRetryAsync(request, cancellationToken).ConfigureAwait(false);

			var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

			// The body must be plain integer text such as "3". Anything else, including an empty
			// body, makes int.Parse throw FormatException.
			var result = int.Parse(responseString);

			return result;
		}

		public int GetPatientMediaCount(int patientId)
		{
			var result = AsyncExtensions.CallSynchronous<int, int>(GetPatientMediaCountAsync, patientId, default);

			return result;
		}

		public void RemoveDeletionTag(int mediumId)
		{
			AsyncExtensions.CallSynchronous<int>(RemoveDeletionTagAsync, mediumId, default);
		}

		public async Task RemoveDeletionTagAsync(int mediumId, CancellationToken cancellationToken)
		{
			// The medium id comes before the action segment here, whereas addDeletionTag puts it
			// after; the two routes differ in shape.
			var request = new HttpRequestMessage(HttpMethod.Post, $"{_baseAddress}/mediaBaseDataService/{mediumId}/removeDeletionTag");

			var response = await _httpClient.SendWithRetryAsync(request, cancellationToken).ConfigureAwait(false);
		}

		public void RemoveDeletionTagForPatientMedia(int patientId)
		{
			AsyncExtensions.CallSynchronous<int>(RemoveDeletionTagForPatientMediaAsync, patientId, default);
		}

		/// <summary>
		/// Removes the tag from every medium of the patient in one request.
		/// </summary>
		public async Task RemoveDeletionTagForPatientMediaAsync(int patientId, CancellationToken cancellationToken)
		{
			var request = new HttpRequestMessage(HttpMethod.Post, $"{_baseAddress}/mediaBaseDataService/patient/{patientId}/removeDeletionTag");

			var response = await _httpClient.SendWithRetryAsync(request, cancellationToken).ConfigureAwait(false);
		}

		/// <summary>
		/// pageSize and pageIndex are passed through unchanged; their range and whether the index
		/// starts at zero are decided by the server.
		/// </summary>
		public IList<MediaBaseDto> SearchMediaBaseDtos(QueryList queryList, int pageSize, int pageIndex)
			=> AsyncExtensions.CallSynchronous<QueryList, int, int, IList<MediaBaseDto>>(SearchMediaBaseDtosAsync, queryList, pageSize, pageIndex, default);

		public async Task<IList<MediaBaseDto>> SearchMediaBaseDtosAsync(QueryList queryList, int pageSize, int pageIndex, CancellationToken cancellationToken)
		{
			var responseList = new List<MediaBaseDto>();

			var searchMediaBaseDto = new SearchMediaBaseDto()
			{
				QueryList = queryList,
				PageSize = pageSize,
				PageIndex = pageIndex,
			};

			// The query and the paging values travel together in a JSON body rather than in the
			// URL, so a large query list is not limited by URL length.
			var json = JsonConvert.SerializeObject(searchMediaBaseDto);
			var jsonObject = new StringContent(json, Encoding.UTF8, "application/json");

			var request = new HttpRequestMessage(HttpMethod.Post, $"{_baseAddress}/mediaBaseDataService/searchMediaBaseDtos");

			request.Content = jsonObject;

			var response = await _httpClient.SendWithRetryAsync(request, cancellationToken).ConfigureAwait(false);

			var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

			var responseListMediaBaseDto = JsonConvert.DeserializeObject<List<MediaBaseDto>>(responseString);

			// A null result becomes the empty list, so callers can enumerate without a null check.
			if (responseListMediaBaseDto is not null)
			{
				return responseListMediaBaseDto;
			}

			return responseList;
		}

		public IList<MediaBaseDto> SearchMediaByOrderIds(IList<int> orderKeys)
		{
			var result = AsyncExtensions.CallSynchronous<IList<int>, IList<MediaBaseDto>>(SearchMediaByOrderIdsAsync, orderKeys, default);

			return result;
		}

		public async Task<IList<MediaBaseDto>> SearchMediaByOrderIdsAsync(IList<int> orderKeys, CancellationToken cancellationToken)
		{
			var responseList = new List<MediaBaseDto>();

			var json = JsonConvert.SerializeObject(orderKeys);

			var queryParam = new Dictionary<string, string?>()
			{
				["orderKeys"] = json,
			};

			var request = new HttpRequestMessage(HttpMethod.Post, $"{_baseAddress}/mediaBaseDataService/searchByOrderIds");
			// AddQueryString URL-encodes the JSON array into the query string, so keys [1,2] are
			// sent as orderKeys=%5B1%2C2%5D on the existing address.
			request.RequestUri = new Uri(QueryHelpers.AddQueryString(request.RequestUri.OriginalString, queryParam));

			var response = await _httpClient.SendWithRetryAsync(request, cancellationToken).ConfigureAwait(false);

			var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
			// Unlike the other searches, there is no empty-list fallback here, so a body of "null"
			// is returned as null.
			var responseObject = JsonConvert.DeserializeObject<IList<MediaBaseDto>>(responseString);

			return responseObject!;
		}

		public int? TryGetOrderIdByGuid(Guid mediumGuid)
		{
			var result = AsyncExtensions.CallSynchronous<Guid, int?>(TryGetOrderIdByGuidAsync, mediumGuid, default);

			return result;
		}

		public async Task<int?> TryGetOrderIdByGuidAsync(Guid mediumGuid, CancellationToken cancellationToken = default)
		{
			// This is the only GET here; the guid is embedded in the path in its default
			// hyphenated form.
			var request = new HttpRequestMessage(HttpMethod.Get, $"{_baseAddress}/mediaBaseDataService/{mediumGuid}/tryGetOrderIdByGuid");
			var response = await _httpClient.SendWithRetryAsync(request, cancellationToken).ConfigureAwait(false);
			var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

			// A body of "null" gives null, which callers of this Try method receive as the absence
			// of an order id.
			var result = JsonConvert.DeserializeObject<int?>(responseString);

			return result;
		}
	}
}
