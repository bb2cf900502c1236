using System.ComponentModel;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Traybar;

namespace Evvovik.Sidexis.Presentation.Common.Contracts.Traybar
{
    /// <summary>
    /// Window indicator view model interface.
    /// </summary>
    public interface IWindowIndicatorViewModel : IViewModel<IWindowIndicatorModel>, INotifyPropertyChanged
    {
    }
}
