using Newtonsoft.Json;

namespace VelnoLin.Tools.Extensions.JsonConverters
{
    /// <summary>
    /// Turns objects (status and data transfer objects) into JSON text.
    /// </summary>
    public static class JsonConversionHelper
    {
        /// <summary>The JSON text of <paramref name="value"/>, indented when <paramref name="indented"/> is set.</summary>
        public static string ToJsonString(object value, bool indented = false)
        {
            return JsonConvert.SerializeObject(value, indented ? Formatting.Indented : Formatting.None);
        }
    }
}
