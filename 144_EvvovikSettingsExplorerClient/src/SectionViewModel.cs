/*
 * Presents one settings section as a bindable view model: it mirrors the section's categories in
 * an observable list of CategoryViewModel and tracks which one is selected. Update rebuilds that
 * list from ISection.Categories, reusing existing view models whose display names still match, and
 * runs once from the constructor. Category selection goes through SelectedCategory, which refuses
 * to leave an invalid category, reports each change to the parent SettingsExplorerViewModel and
 * keeps SelectedCategoryIndex in step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VelnoLin.Fundamentals.UI.Controls;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;

namespace Evvovik.SettingsExplorer.Client
{
    public class SectionViewModel : NotifyPropertyChangedBase, IAccordionItemId
    {
        #region Members
        private readonly SettingsExplorerViewModel _parent;
        private readonly ISection _section;
        private readonly ObservableCollection<CategoryViewModel> _categories;
        private CategoryViewModel _selectedCategory;
        private int _selectedCategoryIndex;
        #endregion

        public SectionViewModel(SettingsExplorerViewModel parent, ISection section)
        {
            _parent = parent;
            _section = section;
            _categories = new ObservableCollection<CategoryViewModel>();
            Update();
        }

        #region Properties
        public int SelectedCategoryIndex
        {
            get { return _selectedCategoryIndex; }
            set
            {
                if (SelectedCategoryIndex == value) return;
                CompareSetRaiseProperty(ref _selectedCategoryIndex, value, nameof(SelectedCategoryIndex));
            }
        }

        public IEnumerable<CategoryViewModel> Categories { get { return _categories; } }

        public string DisplayName { get { return _section.DisplayName; } }
        public string Title { get { return _section.Title + "  -  " + SelectedCategory.DisplayName; } }
        public System.Windows.Media.ImageSource Icon { get { return _section.Icon; } }
        public int OrderHint { get { return _section.OrderHint; } }
        public string Key { get { return _section.Key; } }

        /// <summary>
        /// With no categories, IsModified is false and IsValid is true.
        /// </summary>
        public bool IsModified { get { return Categories.Any(categroy => categroy.IsModified); } }
        public bool IsValid { get { return Categories.All(categroy => categroy.IsValid); } }

        public CategoryViewModel SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                // Reassigning the index raises a change for it, which pulls a bound selector back
                // onto the current category.
                if (_selectedCategory != null && !_selectedCategory.IsValid)
                {
                    // Stay on the current category as long as it is invalid.
                    SelectedCategoryIndex = _categories.IndexOf(_selectedCategory);
                    return;
                }

                var oldCategory = _selectedCategory;
                // A null value is swapped for a wrapper around EmptyCategory. That wrapper is not
                // in _categories, so the index keeps its old value.
                _selectedCategory = value ?? new CategoryViewModel(new EmptyCategory());

                if (_categories.Contains(_selectedCategory))
                {
                    var index = _categories.IndexOf(_selectedCategory);
                    SelectedCategoryIndex = index;
                }

                _parent.OnCategorySelected(oldCategory, _selectedCategory);

                // Title includes the selected category's display name, so it must be refreshed as
                // well.
                RaisePropertyChanged("Title");

                RaisePropertyChanged("SelectedCategory");
            }
        }
        #endregion

        /// <summary>
        /// The accordion identifies this item by its section key.
        /// </summary>
        public string GetItemId() => Key;

        public void Update()
        {
            var newCategories = _section.Categories.OrderBy(category => category.OrderHint).ToList();
            // Existing view models are matched to incoming categories by display name, so a
            // renamed category counts as one removal and one addition.
            _categories.SynchronizeWith(newCategories, (a, b) => a.GetCategoryInternal().DisplayName == b.DisplayName, out IReadOnlyCollection<CategoryViewModel> toRemove, out IReadOnlyCollection<ICategory> toAdd, out _);

            foreach (var category in toRemove)
            {
                // Removed view models are deinitialized before they leave the list.
                category.Deinitialize();
                _categories.Remove(category);
            }

            foreach (var category in toAdd)
                _categories.Add(new CategoryViewModel(category));

            // Reorders the list by reference to the categories in newCategories, so it follows the
            // OrderHint order.
            _categories.OrderByExample(newCategories, (a, b) => a.GetCategoryInternal() == b);
        }

        internal ISection GetSectionInternal() => _section;
    }
}
