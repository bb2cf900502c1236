using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Tools.Types;

namespace VelnoLin.Presentation.Controls.OpenMedia
{
    /// <summary>One workspace type in the open-media control.</summary>
    public class WorkspaceViewModel : NotifyPropertyChangedBase
    {
        public WorkspaceViewModel(IOpenMediaModel model, OpenMediaWorkspaceInfo workspace, OpenMediaUiDescriptionSet description)
        {
            Workspace = workspace;
            WorkspaceType = workspace.LogicalTypeName;
            Name = description?.DisplayName ?? workspace.LogicalTypeName;
            IconResourceKey = description?.IconResourceKey;
            IconBrushResourceKey = description?.IconBrushResourceKey;
            ToolTip = workspace.IsSuitable ? description?.ToolTipEnabled : description?.ToolTipDisabled;
            OpenCommand = new OwsUICommand(() => model.Open(workspace), () => workspace.IsSuitable);
        }

        public OpenMediaWorkspaceInfo Workspace { get; }

        /// <summary>Logical type name of the workspace.</summary>
        public string WorkspaceType { get; }

        public string Name { get; }

        public string IconResourceKey { get; }

        public string IconBrushResourceKey { get; }

        /// <summary>The tooltip that fits whether the selection can be opened here.</summary>
        public string ToolTip { get; }

        /// <summary>The selected media can be opened in this workspace.</summary>
        public bool IsEnabled => Workspace.IsSuitable;

        /// <summary>The workspace the media open in by default.</summary>
        public bool IsDefault => Workspace.IsPrefered;

        public IOwsUICommand OpenCommand { get; }
    }
}
