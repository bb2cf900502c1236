/*
 * Lists the command names the schema validator accepts as CmdClass values.
 */
namespace SidexisLinkServer.API_Types {
    public class ApiCommands {
        public enum ValidCommands {
            GetVersion,
            GetPatientList,
            GetMediaInfoList,
            Get2DImage,
            OpenMedia
        }
    }
}
