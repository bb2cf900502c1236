/*
 * Holds a command, tooltip text and either an icon or arbitrary content as read-only values for a
 * tray bar item; the constructor used decides which of Icon or Content is filled, and the other
 * stays null.
 */
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Evvovik.Sidexis.Business.Common.Contracts.Traybar;

namespace Evvovik.Sidexis.Business.Common.Traybar
{
    public class CommandTraybarItemModel : ICommandTraybarItemModel
    {
        private readonly ICommand _command;
        private readonly object _content;
        private readonly BitmapSource _icon;
        private readonly string _tooltipText;

        /// <summary>
        /// Icon form, in which Content stays null.
        /// </summary>
        public CommandTraybarItemModel(ICommand command, BitmapSource icon, string tooltipText)
        {
            _command = command;
            _icon = icon;
            _tooltipText = tooltipText;
        }

        /// <summary>
        /// Content form, in which Icon stays null.
        /// </summary>
        public CommandTraybarItemModel(ICommand command, object content, string tooltipText)
        {
            _command = command;
            _content = content;
            _tooltipText = tooltipText;
        }

        public ICommand Command => _command;
        public object Content => _content;
        public BitmapSource Icon => _icon;
        public string TooltipText => _tooltipText;
    }
}
