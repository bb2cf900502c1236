using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Context;

namespace Evvovik.Sidexis.Business.Common.MediaWorkspace
{
  public abstract partial class SidexisMediaWorkspaceBase
  {
    /// <summary>
    /// Takes the services from the DI arguments and creates the common keyboard commands
    /// (cancel interaction, close current workspace, copy current frame to the clipboard); they are
    /// registered per view through <see cref="RegisterCommonCommands"/>. A workspace starts with no
    /// specific interaction.
    /// </summary>
    protected SidexisMediaWorkspaceBase(SidexisMediaWorkspaceBaseDIArgs args, string logicalTypeName, string logicalCategoryName, string title)
      : base(args.BaseDiArgs, logicalTypeName, logicalCategoryName, title)
    {
      _mediaFrameTypeConfiguration = args.MFTypeConfiguration;
      _mediaFrameFactory = args.MediaFrameFactory;
      _mediaCheck = args.MediaCheck;
      _showCurrentWorkspaceWorkflow = args.ShowCurrentWorkspaceWorkflow;
      _mediaDescriptorNameResolver = args.MediaDescriptorNameResolver;
      _renderService = args.RenderService;
      _interaction = new NoSpecificInteraction();

      _cancelInteractionCommand = CreateCommonCommand(CancelCommandKey, ExecuteCancelCommand, CanExecuteCancelCommand, new OwsCommandShortcut(System.Windows.Input.Key.Escape));
      _closeCurrentWorkspaceCommand = CreateCommonCommand(CloseCurrentWorkspaceCommandKey, ExecuteCloseCurrentWorkspaceCommand, CanExecuteCloseCurrentWorkspaceCommand, new OwsCommandShortcut(ModifierKeys.Control, System.Windows.Input.Key.F4));
      _renderCurrentMediaFrameToClipboardCommand = CreateCommonCommand(RenderCurrentMediaFrameToClipboardCommandKey, ExecuteRenderCurrentMediaFrameToClipboardCommand, CanExecuteRenderCurrentMediaFrameToClipboardCommand, new OwsCommandShortcut(ModifierKeys.Control, System.Windows.Input.Key.C));
    }

    private IOwsCommand CreateCommonCommand(string key, System.Action<object> execute, System.Func<object, bool> canExecute, IOwsCommandShortcut shortcut)
    {
      var command = OwsCommandManager != null
        ? OwsCommandManager.CreateCommand(key, ContextCategory.Hidden, execute, canExecute)
        : new OwsCommand(key, ContextCategory.Hidden, execute, canExecute);
      command.Shortcuts = new[] { shortcut };
      return command;
    }
  }
}
