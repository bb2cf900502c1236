using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Tools.Exceptions;

namespace Evvovik.MediaDisplay
{
	/// <summary>
	/// This list-box allows to select media frame view models via multi-selection at the same time, where single-selections behave normally.
	/// </summary>
	public class MultiSelectableListBox : ListBox
	{
		/// <summary>
		/// A collection containing all selected media frame view models in the sequence of their selection.
		/// </summary>
		public static readonly DependencyProperty SelectedMediaFrameViewModelsProperty = DependencyProperty.Register("SelectedMediaFrameViewModels", typeof(ObservableCollection<IMediaFrameViewModel>), typeof(MultiSelectableListBox), new PropertyMetadata(new ObservableCollection<IMediaFrameViewModel>(), delegate (DependencyObject property, DependencyPropertyChangedEventArgs e)
		{
            MultiSelectableListBox listBox = (MultiSelectableListBox)property;
			ObservableCollection<IMediaFrameViewModel> arg = e.OldValue as ObservableCollection<IMediaFrameViewModel>;
			ObservableCollection<IMediaFrameViewModel> arg2 = e.NewValue as ObservableCollection<IMediaFrameViewModel>;
			OnSelectedMediaFrameViewModelsChanged(listBox, arg, arg2);
		}));

		private bool _isSynchronizingSelection;

		/// <summary>
		/// Gives each list box its own collection of selected media frame view models.
		/// </summary>
		public MultiSelectableListBox()
		{
			SelectedMediaFrameViewModels = new ObservableCollection<IMediaFrameViewModel>();
		}

		/// <summary>
		/// Gets or sets the media frame view models that are currently selected in the sequence of their selection.
		/// </summary>
		public ObservableCollection<IMediaFrameViewModel> SelectedMediaFrameViewModels
		{
			get
			{
				return (ObservableCollection<IMediaFrameViewModel>)GetValue(SelectedMediaFrameViewModelsProperty);
			}
			set
			{
				SetValue(SelectedMediaFrameViewModelsProperty, value);
			}
		}

		private bool IsSynchronizingSelection
		{
			get
			{
				return _isSynchronizingSelection;
			}
			set
			{
				_isSynchronizingSelection = value;
			}
		}

		/// <summary>
		/// This method is called when the selection has changed. Overrides the base method to implement the multi-select mode.
		/// </summary>
		/// <param name="selectionChangedEventArgs"> The event arguments describing the changes in the selection. </param>
		protected override void OnSelectionChanged(SelectionChangedEventArgs selectionChangedEventArgs)
		{
			// Outside Extended mode only the base handler runs; the collection is not updated.
			if (SelectionMode != SelectionMode.Extended)
			{
				base.OnSelectionChanged(selectionChangedEventArgs);
				// Only the multi-select mode is synchronized with the selected media frame view models.
				return;
			}

			// Changes made by the collection handler are not echoed back; note that
			// base.OnSelectionChanged is then skipped as well, so SelectionChanged is not raised
			// for them.
			if (IsSynchronizingSelection)
			{
				return;
			}

			base.OnSelectionChanged(selectionChangedEventArgs);

			// Set before touching the collection so its CollectionChanged handler does not write
			// back into SelectedItems while this loop runs.
			IsSynchronizingSelection = true;

			// Walks Items rather than SelectedItems, so frames already in the collection keep
			// their pick order; newly picked ones are appended, giving the order of selection.
			foreach (object item in Items)
			{
				IMediaFrameViewModel mediaFrameViewModel = item as IMediaFrameViewModel;
				if (mediaFrameViewModel == null)
				{
					continue;
				}

				if (SelectedItems.Contains(item))
				{
					if (!SelectedMediaFrameViewModels.Contains(mediaFrameViewModel))
					{
						SelectedMediaFrameViewModels.Add(mediaFrameViewModel);
					}
				}
				else if (SelectedMediaFrameViewModels.Contains(mediaFrameViewModel))
				{
					SelectedMediaFrameViewModels.Remove(mediaFrameViewModel);
				}
			}

			IsSynchronizingSelection = false;
		}

		/// <summary>
		/// When a new collection is assigned, the frames of the old one are appended to it, so the
		/// selection survives a rebinding. The old collection keeps its items but is unhooked.
		/// </summary>
		private static void OnSelectedMediaFrameViewModelsChanged(MultiSelectableListBox listBox, ObservableCollection<IMediaFrameViewModel> oldCollection, ObservableCollection<IMediaFrameViewModel> newCollection)
		{
			if (oldCollection != null)
			{
				oldCollection.CollectionChanged -= listBox.SelectedMediaFrameViewModelCollectionChanged;
			}

			if (newCollection != null)
			{
				if (oldCollection != null)
				{
					foreach (IMediaFrameViewModel item in oldCollection)
					{
						newCollection.Add(item);
					}
				}

				newCollection.CollectionChanged += listBox.SelectedMediaFrameViewModelCollectionChanged;
			}
		}

		private void SelectedMediaFrameViewModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (IsSynchronizingSelection)
			{
				return;
			}

			IsSynchronizingSelection = true;

			NotifyCollectionChangedAction action = e.Action;
			switch (action)
			{
				case NotifyCollectionChangedAction.Add:
				{
					// Matching goes through Items so only frames that are actually in the list get
					// selected; frames the list does not hold are ignored.
					List<object> itemsToAdd = new List<object>();

					foreach (object item in Items)
					{
						// Compares by reference, not by Equals, so a frame must be the same
						// instance as the list item.
						itemsToAdd.AddRange(from itemToAdd in e.NewItems.Cast<IMediaFrameViewModel>()
						                    where (object)itemToAdd == item
						                    select itemToAdd);
					}

					foreach (object itemToAdd in itemsToAdd)
					{
						SelectedItems.Add(itemToAdd);
					}

					break;
				}
				case NotifyCollectionChangedAction.Remove:
					foreach (IMediaFrameViewModel itemToRemove in e.OldItems.Cast<IMediaFrameViewModel>())
					{
						// Runs backwards so RemoveAt does not shift the entries still to be
						// checked.
						for (int index = SelectedItems.Count - 1; index >= 0; index--)
						{
							if (SelectedItems[index] == (object)itemToRemove)
							{
								SelectedItems.RemoveAt(index);
							}
						}
					}

					break;
				// Reset carries no item lists, so the whole list selection is cleared.
				case NotifyCollectionChangedAction.Reset:
					SelectedItems.Clear();
					break;
				// Replace and Move raise this exception; callers must change the collection only
				// by Add, Remove or Clear.
				default:
					throw new OwsInvalidOperationException(action + " is not supported by the collection of selected media frame models.");
			}

			IsSynchronizingSelection = false;
		}

		private void SynchronizeSelections()
		{
			foreach (object item in Items)
			{
				IMediaFrameViewModel mediaFrameViewModel = item as IMediaFrameViewModel;
				if (mediaFrameViewModel == null)
				{
					continue;
				}

				// ListBoxItems are needed to change the selection state.
				ListBoxItem listBoxItem = ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
				if (listBoxItem == null)
				{
					continue;
				}

				// The selection state of the visible media frame view models is synchronized with the selection.
				listBoxItem.IsSelected = SelectedMediaFrameViewModels.Contains(mediaFrameViewModel);
			}

			Focus();
			// Always clears the flag, whether or not a caller set it.
			IsSynchronizingSelection = false;
		}
	}
}
