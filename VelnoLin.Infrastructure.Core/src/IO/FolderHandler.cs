namespace VelnoLin.Infrastructure.Core.IO
{
    /// <summary>
    /// Folder name helpers.
    /// </summary>
    public static class FolderHandler
    {
        /// <summary>
        /// The folder name without trailing separators ("C:\App\" gives "C:\App"); a drive or share root keeps
        /// its separator ("C:\"). Null and blank names give an empty string.
        /// </summary>
        public static string NormalizeFolderName(this string folderName)
        {
            if (string.IsNullOrWhiteSpace(folderName))
            {
                return string.Empty;
            }

            var trimmed = folderName.Trim();
            var withoutSeparator = trimmed.TrimEnd('\\', '/');
            if (withoutSeparator.Length == 0)
            {
                return trimmed.Substring(0, 1);
            }

            if (withoutSeparator.Length == 2 && withoutSeparator[1] == ':')
            {
                return withoutSeparator + "\\";
            }

            return withoutSeparator;
        }
    }
}
