using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.Contracts.Traybar
{
    /// <summary>
    /// Tray bar view showing a command item (icon, tooltip and content).
    /// </summary>
    public interface ICommandTraybarItemView : IView<ICommandTraybarItemViewModel>
    {
    }
}
