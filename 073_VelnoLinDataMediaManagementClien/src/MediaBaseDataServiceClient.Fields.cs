using System.Net.Http;

namespace VelnoLin.Data.MediaManagement.Client
{
	public partial class MediaBaseDataServiceClient
	{
		/// <summary>
		/// The configured client of <see cref="VelnoLin.Tools.Extensions.WebApi.ClientBase"/>, under the name the
		/// older requests of this class use.
		/// </summary>
		private HttpClient _httpClient => HttpClient;

		/// <summary>
		/// The client's base address without a trailing '/', as the older requests of this class append
		/// "/mediaBaseDataService/..." to it.
		/// </summary>
		private string _baseAddress => HttpClient.BaseAddress?.ToString().TrimEnd('/') ?? string.Empty;
	}
}
