namespace VelnoLin.Data.MediaManagement.Contracts
{
    /// <summary>
    /// Deletes stored media workspaces.
    /// </summary>
    public interface IMediaWorkspaceDataService
    {
        void Delete(int key);
    }
}
