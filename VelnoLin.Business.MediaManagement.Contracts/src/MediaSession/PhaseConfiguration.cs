
namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// The display data of a workflow phase (a category of workspaces).
    /// </summary>
    public class PhaseConfiguration
    {
        public string PhaseDisplayName { get; set; }

        public string PhaseIconResourceKey { get; set; }
    }
}
