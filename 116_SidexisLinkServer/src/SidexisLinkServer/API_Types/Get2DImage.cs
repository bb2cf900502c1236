/*
 * Request shape for the Get2DImage command. The validator generates its JSON schema from this
 * type, and all four properties carry Required, so each must be present.
 */
namespace SidexisLinkServer.API_Types {
    #region

    using System.ComponentModel.DataAnnotations;
    using System.Diagnostics.CodeAnalysis;

    #endregion

    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class Get2DImage {
        #region Public Properties

        [Required]
        [EnumDataType(typeof(ApiCommands.ValidCommands))]
        public string CmdClass { get; set; }

        [Required]
        public string AuthToken { get; set; }

        [Required]
        public string PatientId { get; set; }

        [Required]
        public string MediaId { get; set; }

        #endregion
    }
}
