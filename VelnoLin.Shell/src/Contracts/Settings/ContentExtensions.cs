namespace VelnoLin.Shell.Contracts.Settings
{
    public static class ContentExtensions
    {
        /// <summary>
        /// Closes the page if it can be closed (<see cref="IClosableContent"/>); other pages keep
        /// their view.
        /// </summary>
        public static void Close(this IContent content)
        {
            (content as IClosableContent)?.Close();
        }
    }
}
