/*
 * Request shape for the GetVersion command; its generated schema requires only CmdClass and
 * AuthToken.
 */
namespace SidexisLinkServer.API_Types {
    using System.ComponentModel.DataAnnotations;
    using System.Diagnostics.CodeAnalysis;

    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class GetVersion {
        #region Public Properties

        [Required]
        [EnumDataType(typeof(ApiCommands.ValidCommands))]
        public string CmdClass { get; set; }

        [Required]
        public string AuthToken { get; set; }

        #endregion
    }
}
