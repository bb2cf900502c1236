/*
 * A single call that opens the export view; EMailExportModel stores one as a dependency.
 */
namespace Evvovik.Presentation.Export
{
    public interface IExportModel
    {
        void ShowExportView();
    }
}
