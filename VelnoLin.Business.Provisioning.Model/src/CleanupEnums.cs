namespace VelnoLin.Business.Provisioning.Model
{
    /// <summary>What a server cleanup does with an item.</summary>
    public enum OperationType
    {
        Delete,
        Move,
        MoveFile
    }

    /// <summary>The kind of item a server cleanup handles.</summary>
    public enum ResourceType
    {
        File,
        Folder
    }
}
