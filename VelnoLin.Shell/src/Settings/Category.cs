using VelnoLin.Shell.Contracts.Settings;

namespace VelnoLin.Shell.Settings
{
    /// <summary>
    /// A category as a section keeps it.
    /// </summary>
    internal class Category : ICategory
    {
        /// <summary>
        /// Key, display name, order and reset flag are fixed here. The three contents are set
        /// afterwards, and any of them may stay null.
        /// </summary>
        public Category(string key, string displayName, int orderHint, bool resetOnActivation)
        {
            Key = key;
            DisplayName = displayName;
            OrderHint = orderHint;
            ResetOnActivation = resetOnActivation;
        }

        public string Key { get; }

        public string DisplayName { get; }

        public int OrderHint { get; }

        public bool ResetOnActivation { get; }

        public IContent StationSpecificContent { get; set; }

        public IContent GlobalContent { get; set; }

        public IContent UndefinedContent { get; set; }
    }
}
