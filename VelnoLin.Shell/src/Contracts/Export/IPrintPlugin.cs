using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Shell.Contracts.Export
{
    /// <summary>
    /// An export plug-in that prints; kept apart from the exports of the overview.
    /// </summary>
    public interface IPrintPlugin : IExportPlugin
    {
        /// <summary>
        /// Prints the pages, one image per page, each with its physical pixel size.
        /// </summary>
        void Print(IEnumerable<OwsRasterImage> pages);
    }
}
