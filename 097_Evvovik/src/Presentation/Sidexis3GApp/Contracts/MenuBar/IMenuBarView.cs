using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.Sidexis3GApp.Contracts.MenuBar
{
    /// <summary>
    /// The menu bar of the application commands (help, window mode, close).
    /// </summary>
    public interface IMenuBarView : IView<IMenuBarViewModel>
    {
    }
}
