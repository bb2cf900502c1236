namespace VelnoLin.Shell.Contracts.Help
{
    /// <summary>
    /// One help entry: the help file, the title shown for it, and optionally a keyword inside the
    /// file and an online address.
    /// </summary>
    public class HelpItem
    {
        public HelpItem(string helpFileName, string title, string keyword = null, string onlineHelpUrl = null)
        {
            HelpFileName = helpFileName;
            Title = title;
            Keyword = keyword;
            OnlineHelpUrl = onlineHelpUrl;
        }

        public string HelpFileName { get; }

        public string Title { get; }

        public string Keyword { get; }

        public string OnlineHelpUrl { get; }

        public override string ToString()
        {
            return Title;
        }
    }
}
