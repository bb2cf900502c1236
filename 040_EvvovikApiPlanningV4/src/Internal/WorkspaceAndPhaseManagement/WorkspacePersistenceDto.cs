namespace Evvovik.Api.Planning.V4.Internal.WorkspaceAndPhaseManagement
{
    /// <summary>
    /// Carries a workspace's saved state as raw bytes; the parameterless constructor leaves Data
    /// null.
    /// </summary>
    internal class WorkspacePersistenceDto
    {
        public WorkspacePersistenceDto()
        {
        }

        public WorkspacePersistenceDto(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; set; }
    }
}
