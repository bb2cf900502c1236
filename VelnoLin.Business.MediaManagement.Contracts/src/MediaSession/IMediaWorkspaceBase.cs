using System.ComponentModel;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// What workspaces and workspace prototypes share: their logical type and category.
    /// </summary>
    public interface IMediaWorkspaceBase : INotifyPropertyChanged
    {
        string LogicalTypeName { get; }

        string LogicalCategoryName { get; }
    }
}
