using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts
{
    /// <summary>
    /// The view in which the user picks the files to import.
    /// </summary>
    public interface ISelectFilesView : IView<ISelectFilesViewModel>
    {
    }
}
