using System.Windows.Input;
using System.Windows.Media;
using Evvovik.Sidexis.Business.Common.Contracts.Services;

namespace Evvovik.Sidexis.Business.Common.Services
{

    /// <summary>
    /// Compatibility service implementation of <see cref="ICommandIndicatorService"/>
    /// </summary>
    public class CommandIndicatorService : ICommandIndicatorService
    {
        /// <summary>
        /// Adds icon as indicator for command
        /// </summary>
        /// <param name="command"></param>
        /// <param name="icon"></param>
        public void AddCommandIndicator(ICommand command, ImageSource icon)
        {
        }
    }
}
