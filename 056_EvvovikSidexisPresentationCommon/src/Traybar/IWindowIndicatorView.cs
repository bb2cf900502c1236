using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.Contracts.Traybar
{
    /// <summary>
    /// Tray bar view showing a window indicator.
    /// </summary>
    public interface IWindowIndicatorView : IView<IWindowIndicatorViewModel>
    {
    }
}
