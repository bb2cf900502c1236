/*
 * Request shape for the GetMediaInfoList command, from which the validator generates its JSON
 * schema. CmdClass, AuthToken, PageSize and PageIndex are Required, while the patient, region and
 * date fields are optional.
 */
namespace SidexisLinkServer.API_Types {
    #region

    using System.ComponentModel.DataAnnotations;
    using System.Diagnostics.CodeAnalysis;
    using Newtonsoft.Json;

    #endregion

    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class GetMediaInfoList {
        #region Public Properties

        [Required]
        [EnumDataType(typeof(ApiCommands.ValidCommands))]
        public string CmdClass { get; set; }

        [Required]
        public string AuthToken { get; set; }

        /// <summary>
        /// PageSize and PageIndex are ints, so Required only demands that they are present; a value
        /// of 0 still passes the schema.
        /// </summary>
        [Required]
        public int PageSize { get; set; }

        [Required]
        public int PageIndex { get; set; }

        /// <summary>
        /// NullValueHandling.Ignore leaves these properties out of the JSON when they are null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string PatientId { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string PatientCardId { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string AnatomicRegions { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string CreationDate { get; set; }

        #endregion
    }
}
