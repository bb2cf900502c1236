/*
 * Request shape for the OpenMedia command. The validator generates its JSON schema from this type,
 * and all four properties are Required, so a command missing any of them fails.
 */
namespace SidexisLinkServer.API_Types {
    #region

    using System.ComponentModel.DataAnnotations;
    using System.Diagnostics.CodeAnalysis;

    #endregion

    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class OpenMedia {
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
