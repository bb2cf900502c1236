/*
 * Wraps a settings category for a WPF settings explorer and exposes up to three content slots
 * (station-specific, global, undefined) as bindable selection flags, visibility values and
 * aggregate modified, valid and restart state. AllContents collects the non-null slots and can run
 * an action on each, and the lifecycle methods use it to reset, subscribe, save and close the
 * contents. LazyInitialize subscribes to every content's change events, and Deinitialize removes
 * those handlers and closes the contents. EmptyCategory is a category with no contents.
 */
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Tools.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;

namespace Evvovik.SettingsExplorer.Client
{
	public class CategoryViewModel : NotifyPropertyChangedBase
	{
		private readonly ICategory _category;
		private bool _isInitialized;
		private bool _isSelected;
		private IContent _selectedContent;

		public CategoryViewModel(ICategory category)
		{
			_category = category;
		}

		public bool IsSelected
		{
			get => _isSelected;
			set => CompareSetRaiseProperty(ref _isSelected, value);
		}

		public string Key => _category.Key;

        public string DisplayName => _category.DisplayName;

        public int OrderHint => _category.OrderHint;

        public bool IsModified => AllContents().Any(content => content?.IsModified == true);

        public bool IsValid => AllContents().Where(content => content != null).All(content => content.IsValid);

        public bool IsRestartRequired => AllContents().Any(content => content.IsRestartRequired);

        public IContent StationSpecificContent => _category.StationSpecificContent;

        public IContent GlobalContent => _category.GlobalContent;

        public IContent UndefinedContent => _category.UndefinedContent;

        public bool StationSpecificContentEnabled => _category.StationSpecificContent != null;

        public bool GlobalContentEnabled => _category.GlobalContent != null;

        public bool UndefinedContentEnabled => _category.UndefinedContent != null;

        public bool StationSpecificContentSelected
		{
			// The null check keeps an absent slot from reading as selected when nothing is
			// selected: with GlobalContent null and SelectedContent null, the equality alone would
			// be true.
			get => SelectedContent == _category.StationSpecificContent && SelectedContent != null;
			set => SelectContent(value, _category.StationSpecificContent);
		}

		public bool GlobalContentSelected
		{
			get => SelectedContent == _category.GlobalContent && SelectedContent != null;
			set => SelectContent(value, _category.GlobalContent);
		}							 

		public bool UndefinedContentSelected
		{
			get => SelectedContent == _category.UndefinedContent && SelectedContent != null;
			set => SelectContent(value, _category.UndefinedContent);
		}

		public Visibility GlobalContentVisibility
		{
			get => _category.GlobalContent != null ? Visibility.Visible : Visibility.Collapsed;
		}

		public Visibility StationSpecificContentVisibility
		{
			get => _category.StationSpecificContent != null ? Visibility.Visible : Visibility.Collapsed;
		}

		public Visibility UndefinedContentVisibility
		{
			get => _category.UndefinedContent != null ? Visibility.Visible : Visibility.Collapsed;
		}

		public IContent SelectedContent
		{
			get => _selectedContent;
			// Assigning this raises no change notification; SelectContent raises it after each
			// assignment.
			private set => _selectedContent = value;
        }

		internal ICategory GetCategoryInternal() => _category;

		private void SelectContent(bool isSelected, IContent content)
		{
			// Clearing a selection flag stores a new EmptyContent rather than null.
			SelectedContent = (isSelected ? content : new EmptyContent());
			RaisePropertyChanged(() => SelectedContent);
		}

		/// <summary>
		/// Provides access to all contents of this class.
		/// </summary>
		/// <param name="action">The action which should be invoked on every content (can be null).</param>
		/// <returns>All contents of this category.</returns>
		public IEnumerable<IContent> AllContents(Action<IContent> action = null)
		{
			// The slot order is fixed (station-specific, global, undefined) and null slots are
			// dropped. ToList runs the action exactly once per content and returns a materialized
			// list.
			var contents = new[] { _category.StationSpecificContent, _category.GlobalContent, _category.UndefinedContent }.Where(c => c != null).ToList();

			if (action != null)
				foreach (var content in contents)
					action(content);

			return contents;
		}

        public void LazyInitialize()
		{
			// Runs full setup on the first call, and again whenever no content currently has a
			// View.
			if (!_isInitialized || !AllContents().Any(content => content.View != null))
			{
				_isInitialized = true;
				AllContents(c => c.Reset());
				// The cast throws InvalidCastException for any content that does not implement
				// INotifyPropertyChanged.
				AllContents(c => ((System.ComponentModel.INotifyPropertyChanged)c).PropertyChanged += UndefinedContentPropertyChanged);
				// Selects the first present slot in AllContents order; with no contents,
				// FirstOrDefault gives null, so SelectedContent becomes null.
				SelectContent(true, AllContents().FirstOrDefault());
			}
			else if (_category.ResetOnActivation)
				AllContents(c => c.Reset());
		}

		public void Save()
		{
			AllContents(c => c.Save());
		}

		public void Deinitialize()
		{
			// Clearing the flag makes the next LazyInitialize reset, resubscribe and reselect.
			_isInitialized = false;
			AllContents(c => ((System.ComponentModel.INotifyPropertyChanged)c).PropertyChanged -= UndefinedContentPropertyChanged);
			AllContents(c => c.Close());
		}

		/// <summary>
		/// Attached to every content, not only the undefined one. Any property change re-raises the
		/// aggregate IsModified and IsValid so bindings read them again.
		/// </summary>
		void UndefinedContentPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			RaisePropertyChanged(() => IsModified);
			RaisePropertyChanged(() => IsValid);
		}
	}

	/// <summary>
	/// A category with no contents: each content getter returns null and each content setter throws
	/// InvalidOperationException.
	/// </summary>
	internal class EmptyCategory : ICategory
	{
		public string Key => "EmptyCategory";

        public string DisplayName => String.Empty;

        public int OrderHint => 0;

        public bool ResetOnActivation => false;

        public IContent StationSpecificContent { get => null; set => throw new InvalidOperationException(); }

        public IContent GlobalContent { get => null; set => throw new InvalidOperationException(); }

        public IContent UndefinedContent { get => null; set => throw new InvalidOperationException(); }
    }
}
