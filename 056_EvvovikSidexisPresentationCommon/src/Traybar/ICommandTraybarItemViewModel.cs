using System.ComponentModel;
using System.Windows.Input;
using Evvovik.Sidexis.Business.Common.Contracts.Traybar;
using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.Contracts.Traybar
{
    /// <summary>
    /// Command traybar item based <see cref="IViewModel{T}"/>.
    /// </summary>
    public interface ICommandTraybarItemViewModel : IViewModel<ICommandTraybarItemModel>, INotifyPropertyChanged
    {
        /// <summary>
        /// Command to relay when clicked.
        /// </summary>
        ICommand Command { get; }

        /// <summary>
        /// Retrieve the content to display in the view.
        /// </summary>
        object Content { get; }
    }
}
