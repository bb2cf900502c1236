namespace Evvovik.Sidexis.Business.Common.Contracts.Constants
{
    public static class CommonFolderConstants
    {
        ///<summary>
        /// This constant is part of path and is concatenated to System.Environment.SpecialFolder.CommonApplicationData
        ///</summary>
        public const string SidexisAppDataPostFix = "Evvovik\\Sidexis4";
    }
}
