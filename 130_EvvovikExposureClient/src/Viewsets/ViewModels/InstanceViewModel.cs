using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VelnoLin.Tools.Extensions;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Exposure.Client.Viewsets.Enums;
using Evvovik.Exposure.Common.Viewsets;
using Evvovik.Exposure.Common.Viewsets.Interfaces;

namespace Evvovik.Exposure.Client.Viewsets.ViewModels
{
	/// <summary>
	/// Implementation of the interface <see cref="IInstanceViewModel"/> for exposure viewsets.
	/// </summary>
	internal class InstanceViewModel : RenderingViewModel, IInstanceViewModel
	{
		/// <summary><see cref="Submode"/>.</summary>
		private Submode _submode;

		/// <summary><see cref="ContextMenu"/>.</summary>
		private ContextMenu _contextMenu;

		/// <summary><see cref="CreationTimeStamp"/>.</summary>
		private DateTime _creationTimeStamp;

		/// <summary><see cref="LastUsageTimeStamp"/>.</summary>
		private DateTime _lastUsageTimeStamp;

		/// <summary><see cref="Icon"/>.</summary>
		private ImageSource _icon;

		/// <summary><see cref="SelectedViewsetItem"/>.</summary>
		private IInstanceItemViewModel _selectedViewsetItem;

		/// <summary><see cref="IsMovementOngoing"/>.</summary>
		private bool _isMovementOngoing;

		/// <summary><see cref="IsMoving"/>.</summary>
		private bool _isMoving;

		/// <summary>
		/// Holds all items of the viewset.
		/// </summary>
		private readonly ObservableCollection<IInstanceItemViewModel> _viewsetItems;

		/// <summary>
		/// Holds the model of the viewset item, which was recently left clicked, needed for correct drag and drop handling.
		/// </summary>
		private InstanceItemViewModel _viewsetItemToStartDragFor;

		/// <summary>
		/// Holds the drag source of the current drag and drop operation of the complete viewset.
		/// </summary>
		private InstanceItemViewModel _viewsetItemDragSource;

		/// <summary>
		/// Holds an image object, which will be used during drag and drop operations.
		/// </summary>
		private ImageSource _draggingImage;

		/// <summary>
		/// Holds a boolean value if the requested drop operation on the current position during drag and drop is possible or not.
		/// </summary>
		private bool _isDropValid;

		/// <summary>
		/// Holds an instance of an command for showing the next item of the viewset.
		/// </summary>
		private readonly IOwsUICommand _goToNextItemCommand;

		/// <summary>
		/// Holds an instance of an command for showing the previous instance of the viewset.
		/// </summary>
		private readonly IOwsUICommand _goToPreviousItemCommand;

		/// <summary>
		/// Hides the base Items with the list that the mirroring handler watches. Changes must go
		/// through this list to reach the base list.
		/// </summary>
		protected new ObservableCollection<IInstanceItemViewModel> Items
		{
			get { return _viewsetItems; }
		}

		/// <inheritdoc/>
		public Submode Submode
		{
			get
			{
				return this._submode;
			}

			set
			{
				// The item loop runs as part of the change, before ReactOnSubmodeChanged. Only
				// items of type InstanceItemViewModel receive the new submode; other
				// implementations keep theirs.
				this.CompareSetRaiseProperty(ref this._submode, value, null, () =>
				{
					foreach (var item in ViewsetItems.OfType<InstanceItemViewModel>())
					{
						item.Submode = value;
					}
				}, () => Submode, ReactOnSubmodeChanged, null);
			}
		}

		/// <inheritdoc/>
		public InstanceItemViewModel ViewsetItemToStartDragFor
		{
			get { return _viewsetItemToStartDragFor; }
			set { _viewsetItemToStartDragFor = value; }
		}

		/// <inheritdoc/>
		public InstanceItemViewModel ViewsetItemDragSource
		{
			get { return _viewsetItemDragSource; }
			set { _viewsetItemDragSource = value; }
		}

		/// <inheritdoc/>
		public ImageSource DraggingImage
		{
			get { return _draggingImage; }
			set { _draggingImage = value; }
		}

		/// <inheritdoc/>
		public bool IsDropValid
		{
			get { return _isDropValid; }
			set { _isDropValid = value; }
		}

		public InstanceViewModel(string associatedMediaDescriptorName, Size totalSize, IReadOnlyCollection<IInstanceItemViewModel> viewsetItems, ImageSource icon)
			: base(associatedMediaDescriptorName, totalSize, viewsetItems)
		{
			// Filled before the CollectionChanged handler is attached, so the initial items raise
			// no mirroring and do not mark the viewset as modified. The base constructor receives
			// the same items directly.
			_viewsetItems = new ObservableCollection<IInstanceItemViewModel>();
			if (viewsetItems != null)
			{
				Items.AddRange(viewsetItems);
			}

			_creationTimeStamp = DateTime.Now;
			// Both timestamps start with the same value, taken once, so they are equal until the
			// viewset is used.
			_lastUsageTimeStamp = CreationTimeStamp;
			_icon = icon;

			_goToNextItemCommand = new OwsUICommand(OnGoToNextItem);
			_goToPreviousItemCommand = new OwsUICommand(OnGoToPreviousItem);

			// Attached last, so that only later changes are mirrored into the base list.
			_viewsetItems.CollectionChanged += HandleItemsCollectionChanged;
		}

		/// <summary>
		/// Mirrors this class's own item list into the base list, so that both stay in step. Every
		/// change, including Reset, marks the viewset as modified.
		/// </summary>
		private void HandleItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			IsModified = true;

			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
				{
					foreach (var item in e.NewItems.Cast<IInstanceItemViewModel>())
					{
						base.Items.Add(item);
					}
					break;
				}
				case NotifyCollectionChangedAction.Remove:
				{
					foreach (var item in e.OldItems.Cast<IInstanceItemViewModel>())
					{
						base.Items.Remove(item);
					}
					break;
				}
				case NotifyCollectionChangedAction.Replace:
				case NotifyCollectionChangedAction.Move:
				{
					// Only Add, Remove and Reset are mirrored. A Replace or Move on the own list
					// throws, so reordering has to be done through OrderPosition rather than by
					// moving entries.
					throw new NotSupportedException();
				}
				case NotifyCollectionChangedAction.Reset:
				{
					// Reset carries no old items, so the base list is cleared completely instead
					// of being updated item by item.
					base.Items.Clear();
					break;
				}
				default:
				{
					throw new ArgumentOutOfRangeException();
				}
			}
		}

		protected virtual void ReactOnSubmodeChanged()
		{
			// Nothing to do here by default.
		}

		protected virtual void EvaluateContextMenu()
		{
			// Nothing to do here by default.
		}

		protected virtual void OnGoToNextItem()
		{
			// With no items, any leftover selection is cleared instead of stepping.
			if (!ViewsetItems.Any())
			{
				SelectedViewsetItem = null;
				return;
			}

			if (SelectedViewsetItem == null)
			{
				// With nothing selected, stepping forward starts at the lowest order position.
				SelectedViewsetItem = ViewsetItems.OrderBy(item => item.OrderPosition).First();
				return;
			}

			// Wraps to position 1 when the selected item sits at Count. This assumes positions run
			// 1..Count with no gaps or duplicates; otherwise Single throws. Example: 4 items,
			// selected at 4, next is 1.
			int nextOrderPosition = ViewsetItems.Count == SelectedViewsetItem.OrderPosition ? 1 : SelectedViewsetItem.OrderPosition + 1;
			SelectedViewsetItem = ViewsetItems.Single(item => item.OrderPosition == nextOrderPosition);
		}

		protected virtual void OnGoToPreviousItem()
		{
			if (!ViewsetItems.Any())
			{
				SelectedViewsetItem = null;
				return;
			}

			if (SelectedViewsetItem == null)
			{
				// With nothing selected, stepping backward starts at the highest order position.
				SelectedViewsetItem = ViewsetItems.OrderBy(item => item.OrderPosition).Last();
				return;
			}

			// Wraps from position 1 to Count. Example: 4 items, selected at 1, previous is 4.
			// Single throws when no item, or more than one item, holds the computed position.
			int previousOrderPosition = SelectedViewsetItem.OrderPosition == 1 ? ViewsetItems.Count : SelectedViewsetItem.OrderPosition - 1;
			SelectedViewsetItem = ViewsetItems.Single(item => item.OrderPosition == previousOrderPosition);
		}

		/// <inheritdoc/>
		public DateTime CreationTimeStamp
		{
			get { return _creationTimeStamp; }
			protected set { CompareSetRaiseProperty(ref _creationTimeStamp, value, () => CreationTimeStamp); }
		}

		/// <inheritdoc/>
		public DateTime LastUsageTimeStamp
		{
			get { return _lastUsageTimeStamp; }
			set { CompareSetRaiseProperty(ref _lastUsageTimeStamp, value, () => LastUsageTimeStamp); }
		}

		/// <inheritdoc/>
		public ImageSource Icon
		{
			get { return _icon; }
			// A new icon marks the viewset as modified. The timestamps and context menu do not.
			protected set { CompareSetRaiseProperty(ref _icon, value, null, null, () => Icon, () => IsModified = true, null); }
		}

		/// <inheritdoc/>
		public new Size TotalSize
		{
			get { return base.TotalSize; }
			set { base.TotalSize = value; }
		}

		/// <inheritdoc/>
		public IReadOnlyList<IInstanceItemViewModel> ViewsetItems
		{
			get { return Items; }
		}

		/// <inheritdoc/>
		public IInstanceItemViewModel SelectedViewsetItem
		{
			get { return _selectedViewsetItem; }
			set { CompareSetRaiseProperty(ref _selectedViewsetItem, value, () =>
			{
				// Runs only when the value actually changes, and restores the newly selected item,
				// not the one being left.
				var viewsetItem = _selectedViewsetItem;
				if (viewsetItem != null)
				{
					viewsetItem.Restore();
				}
			}, null, () => SelectedViewsetItem); }
		}

		/// <inheritdoc/>
		public bool IsMovementOngoing
		{
			get { return _isMovementOngoing; }
			protected set { CompareSetRaiseProperty(ref _isMovementOngoing, value, () => IsMovementOngoing); }
		}

		/// <inheritdoc/>
		public bool IsMoving
		{
			get { return _isMoving; }
			protected set { CompareSetRaiseProperty(ref _isMoving, value, () => IsMoving); }
		}

		/// <inheritdoc/>
		public ContextMenu ContextMenu
		{
			get { return _contextMenu; }
			protected set { CompareSetRaiseProperty(ref _contextMenu, value, () => ContextMenu); }
		}

		/// <inheritdoc/>
		public IOwsUICommand GoToNextItem
		{
			get { return _goToNextItemCommand; }
		}

		/// <inheritdoc/>
		public IOwsUICommand GoToPreviousItem
		{
			get { return _goToPreviousItemCommand; }
		}

		/// <inheritdoc/>
		public virtual void DefineContextMenu(ContextMenu contextMenu, bool overwrite)
		{
			// A first menu is always taken. A later one replaces it only when overwrite is set.
			if (ContextMenu == null)
			{
				ContextMenu = contextMenu;
				return;
			}

			if (!overwrite)
			{
				return;
			}

			ContextMenu = contextMenu;
		}

		/// <inheritdoc/>
		public virtual void GenerateContextMenu(object source, bool recreate)
		{
			// Nothing to do here by default.
		}

		/// <summary>
		/// The explicit implementation returns the same list as the typed ViewsetItems.
		/// </summary>
		IReadOnlyList<IRenderingItemViewModel> IRenderingViewModel.ViewsetItems
		{
			get { return ViewsetItems; }
		}
	}
}
