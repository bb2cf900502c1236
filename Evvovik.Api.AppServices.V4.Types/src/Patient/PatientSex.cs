using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Evvovik.Api.AppServices.V4.Types.Patient
{
    /// <summary>
    /// A patient's sex; sent by name.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PatientSex
    {
        Unknown,
        Male,
        Female,
        Other
    }
}
