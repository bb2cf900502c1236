using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Shell.Contracts.Settings;

namespace VelnoLin.Shell.Settings
{
    /// <summary>
    /// A settings section. Categories are kept by key; the icon is loaded on first read.
    /// </summary>
    internal class Section : ISection
    {
        private readonly CategoryCollection _categories = new CategoryCollection();
        private readonly Uri _iconUri;
        private object _icon;

        public Section(string key, string displayName, string title, Uri iconUri, int orderHint)
        {
            Key = key;
            DisplayName = displayName;
            Title = title;
            _iconUri = iconUri;
            OrderHint = orderHint;
        }

        /// <summary>
        /// Handlers are stored on the category collection, not on the section; they fire when
        /// categories are added or removed.
        /// </summary>
        public event Action CategoriesChanged
        {
            add => _categories.Changed += value;
            remove => _categories.Changed -= value;
        }

        public string Key { get; }

        public string DisplayName { get; }

        public string Title { get; }

        public Uri IconUri => _iconUri;

        /// <summary>
        /// The first non-null image is cached. With a null URI, LoadIcon returns null, so it runs
        /// again on every read. If the bitmap cannot be built, the exception reaches the caller and
        /// nothing is cached.
        /// </summary>
        public ImageSource Icon => (ImageSource)(_icon ?? (_icon = LoadIcon(_iconUri)));

        public int OrderHint { get; }

        public IEnumerable<ICategory> Categories => _categories.Items;

        /// <summary>
        /// UndefinedContent is not set here and stays null; globalContent defaults to null.
        /// </summary>
        public ICategory AddCategory(string key, string displayName, int orderHint, IContent stationSpecificContent, IContent globalContent = null,
            IEnumerable<string> roles = null, bool resetOnActivation = false)
        {
            var category = new Category(key, displayName, orderHint, resetOnActivation)
            {
                StationSpecificContent = stationSpecificContent,
                GlobalContent = globalContent
            };

            _categories.Add(category);
            return category;
        }

        public bool RemoveCategory(ICategory category)
        {
            return _categories.Remove(category);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static object LoadIcon(Uri iconUri)
        {
            if (iconUri == null)
            {
                return null;
            }

            var image = new BitmapImage(iconUri);
            // Freezing makes the cached bitmap read-only, so it can be used from threads other
            // than the one that first read Icon.
            image.Freeze();
            return image;
        }
    }
}
