/*
 * Contract for a plugin that recognises importable files and extracts media items from them. A
 * caller can read its filters, test a stream with CanImport, then call GatherMedia with progress
 * and cancellation. The container is supplied through a setter.
 */
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using Evvovik.Business.Import.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts
{
    public interface IFileImportPlugin
    {
        IOwsContainer Container { set; }

        string ImportMediaTypeName { get; }

        string[] GetFileImportFilters();

        bool CanImport(string filename, Stream s);

        List<IMediaImportItem> GatherMedia(string filePath, Stream s, IProgressSequence progressPublisher, CancellationToken token);
    }
}
