using System.Text;
using Newtonsoft.Json;
using VelnoLin.Tools.Extensions.Query;

namespace VelnoLin.Data.MediaManagement.Client
{
	/// <summary>
	/// The byte form in which query lists travel in request URLs.
	/// </summary>
	internal static class QueryListExtensions
	{
		/// <summary>
		/// The query list as UTF-8 encoded JSON.
		/// </summary>
		public static byte[] ToByteArray(this QueryList queryList)
		{
			return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(queryList));
		}
	}
}
