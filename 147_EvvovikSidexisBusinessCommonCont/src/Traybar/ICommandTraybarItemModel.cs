using System.Windows.Input;
using System.Windows.Media.Imaging;


namespace Evvovik.Sidexis.Business.Common.Contracts.Traybar
{
    /// <summary>
    /// Every member is a getter, so the tray can read the item but cannot change it through this
    /// type.
    /// </summary>
    public interface ICommandTraybarItemModel
    {
        ICommand Command { get; }

        BitmapSource Icon { get; }

        string TooltipText { get; }

        /// <summary>
        /// This content is shown together with the tray item. It is arranged within a StackPanel with horizontal orientation, thus the <see cref="Content"/> is arranged right of the tray icon.
        /// </summary>
        object Content { get; }
    }
}
