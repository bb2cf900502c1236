/*
 * Notification carrying only a settable folder path for temporary import files.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Import
{
    public class TempImportFilesAvailableNotification
    {
        public string FolderPath { get; set; }
    }
}
