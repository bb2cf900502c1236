namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents
{
    /// <summary>
    /// Event payload: the folder holding temporary files to import.
    /// </summary>
    public sealed class TempImportPath
    {
        public TempImportPath(string tempFilePath)
        {
            TempFilePath = tempFilePath;
        }

        /// <summary>The full folder path; stored unchecked.</summary>
        public string TempFilePath { get; }
    }
}
