/*
 * Import view model contract that receives the UI selection as an untyped IList and exposes the
 * duplicates choice.
 */
using VelnoLin.Presentation.Common.Contracts;
using System;
using System.Collections;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts
{
    public interface IImportViewModel : IViewModel<IImportModel>, IDisposable
    {
        IList SelectedMediaItems { set; }

        bool ImportDuplicates { get; }
    }
}
