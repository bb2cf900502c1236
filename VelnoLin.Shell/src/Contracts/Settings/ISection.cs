using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace VelnoLin.Shell.Contracts.Settings
{
    /// <summary>
    /// A section of the settings explorer holding categories.
    /// </summary>
    public interface ISection
    {
        string Key { get; }

        string DisplayName { get; }

        string Title { get; }

        ImageSource Icon { get; }

        int OrderHint { get; }

        IEnumerable<ICategory> Categories { get; }

        /// <summary>
        /// Raised after a category is added or removed.
        /// </summary>
        event Action CategoriesChanged;

        /// <summary>
        /// Adds a category. A category with the same key is replaced.
        /// </summary>
        ICategory AddCategory(string key, string displayName, int orderHint, IContent stationSpecificContent, IContent globalContent = null,
            IEnumerable<string> roles = null, bool resetOnActivation = false);

        /// <summary>
        /// Removes the category; false when it was not in the section.
        /// </summary>
        bool RemoveCategory(ICategory category);
    }
}
