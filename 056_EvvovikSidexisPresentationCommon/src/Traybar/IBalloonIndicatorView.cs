using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.Contracts.Traybar
{
    /// <summary>
    /// Tray bar view showing a balloon indicator.
    /// </summary>
    public interface IBalloonIndicatorView : IView<IBalloonIndicatorViewModel>
    {
    }
}
