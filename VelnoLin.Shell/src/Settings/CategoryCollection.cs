using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Shell.Contracts.Settings;

namespace VelnoLin.Shell.Settings
{
    /// <summary>
    /// The categories of a section in the order they were added; a category added under a key
    /// that is taken replaces the one there.
    /// </summary>
    internal class CategoryCollection
    {
        private readonly object _sync = new object();
        private readonly List<ICategory> _categories = new List<ICategory>();

        /// <summary>
        /// Raised after a category was added, replaced or removed.
        /// </summary>
        public event Action Changed;

        public IReadOnlyList<ICategory> Items
        {
            get
            {
                lock (_sync)
                {
                    return _categories.ToList();
                }
            }
        }

        public void Add(ICategory category)
        {
            if (category == null)
            {
                throw new ArgumentNullException(nameof(category));
            }

            lock (_sync)
            {
                var index = _categories.FindIndex(existing => existing.Key == category.Key);
                if (index < 0)
                {
                    _categories.Add(category);
                }
                else
                {
                    _categories[index] = category;
                }
            }

            Changed?.Invoke();
        }

        public bool Remove(ICategory category)
        {
            bool removed;
            lock (_sync)
            {
                removed = _categories.Remove(category);
            }

            if (removed)
            {
                Changed?.Invoke();
            }

            return removed;
        }
    }
}
