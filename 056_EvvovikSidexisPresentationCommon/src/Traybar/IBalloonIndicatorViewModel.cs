using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Traybar;
using System.ComponentModel;

namespace Evvovik.Sidexis.Presentation.Common.Contracts.Traybar
{
    /// <summary>
    /// Balloon indicator view model interface
    /// </summary>
    public interface IBalloonIndicatorViewModel : IViewModel<IBalloonIndicatorModel>, INotifyPropertyChanged
    {
        /// <summary>
        /// Closes the <see cref="IBalloonIndicatorViewModel"/> instance
        /// </summary>
        IOwsUICommand CloseIndicatorCommand { get; }

        /// <summary>
        /// <see cref="bool"/> indicating if the <see cref="IBalloonIndicatorViewModel"/> is open
        /// </summary>
        bool IsOpen { get; set; }
    }
}
