using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Extensions.Commands.Contracts;

namespace Evvovik.Presentation.Sidexis3GApp.Contracts.MenuBar
{
    /// <summary>
    /// Lists the application commands of the command manager set as its model.
    /// </summary>
    public interface IMenuBarViewModel : IViewModel<IOwsCommandManager>
    {
    }
}
