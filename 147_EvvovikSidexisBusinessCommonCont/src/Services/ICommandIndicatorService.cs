using System.Windows.Input;
using System.Windows.Media;


namespace Evvovik.Sidexis.Business.Common.Contracts.Services
{
    /// <summary>
    /// This interface declares no member to remove an indicator once it is added.
    /// </summary>
    public interface ICommandIndicatorService
    {
        /// <summary>
        /// Show an icon at the trigger region of a command
        /// </summary>
        void AddCommandIndicator(ICommand command, ImageSource icon);
    }
}
