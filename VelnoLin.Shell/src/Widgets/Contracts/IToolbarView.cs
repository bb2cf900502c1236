using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Widgets.Contracts.Toolbar;

namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// The view of a toolbar.
    /// </summary>
    public interface IToolbarView : IView<IToolbarViewModel>
    {
    }
}
