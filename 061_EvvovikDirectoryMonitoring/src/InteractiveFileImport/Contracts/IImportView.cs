using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts
{
    /// <summary>
    /// The import view; the layout manager tells it when it is registered and unregistered.
    /// </summary>
    public interface IImportView : IView<IImportViewModel>
    {
        void OnRegistered();

        /// <summary>
        /// Ends the view model's lifetime.
        /// </summary>
        void OnUnregistered();
    }
}
