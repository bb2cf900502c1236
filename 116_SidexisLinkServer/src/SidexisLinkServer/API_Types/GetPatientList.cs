/*
 * Request shape for the GetPatientList command, from which the validator generates its JSON
 * schema. CmdClass, AuthToken and the two paging values are Required, while the search fields are
 * optional.
 */
namespace SidexisLinkServer.API_Types {
    #region

    using System.ComponentModel.DataAnnotations;
    using System.Diagnostics.CodeAnalysis;
    using Newtonsoft.Json;

    #endregion

    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class GetPatientList {
        #region Public Properties

        [Required]
        [EnumDataType(typeof(ApiCommands.ValidCommands))]
        public string CmdClass { get; set; }

        [Required]
        public string AuthToken { get; set; }

        /// <summary>
        /// Being an int, Required here only means the property must appear; 0 is still accepted.
        /// </summary>
        [Required]
        public int PageSize { get; set; }

        [Required]
        public int PageIndex { get; set; }

        /// <summary>
        /// Left out of the JSON when null, because NullValueHandling is set to Ignore.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string CardId { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string FirstName { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string LastName { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string SearchMode { get; set; }

        #endregion
    }
}
