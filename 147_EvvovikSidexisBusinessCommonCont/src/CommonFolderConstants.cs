/*
 * Holds a constant backslash-separated folder suffix for application data paths.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts
{
    public class CommonFolderConstants
    {
        public const string SidexisAppDataPostFix = @"Evvovik\Sidexis4";
    }
}
