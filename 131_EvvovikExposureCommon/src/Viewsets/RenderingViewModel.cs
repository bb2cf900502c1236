/*
 * Holds the items of a viewset rendering, the region of interest (ROI) that
 * ViewsetDefinitions.FitToRoi computes from the item frames, and the sizes derived from it. The
 * constructor and every later change to the item collection recompute the ROI, set each item's
 * Parent, and push one shared visual offset that moves the ROI's top-left corner to the origin
 * when fit-to-ROI is on. VisualSize reports AdjustedSize (the ROI size) or TotalSize, depending on
 * that flag, and is re-announced only when the size it currently shows changes. Most setters mark
 * the view model modified, and the move hooks are empty for subclasses to fill.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools.Extensions;
using Evvovik.Exposure.Common.Viewsets.Interfaces;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

namespace Evvovik.Exposure.Common.Viewsets;

public class RenderingViewModel : ViewModelBase, Interfaces.IRenderingViewModel, INotifyPropertyChanged
{
	private string _associatedMediaDescriptorName;

	private bool _isFitToRoiEnabled;

	private Size _totalSize;

	private Size _adjustedSize;

	private bool _isModified;

	private bool _isIconRendering;

	private bool _isPreviewRendering;

	private bool _isDeleted;

	private bool _isHidden;

	private readonly ObservableCollection<Interfaces.IRenderingItemViewModel> _viewsetItems;

	private Rect _roi;

	protected ObservableCollection<Interfaces.IRenderingItemViewModel> Items => _viewsetItems;

	protected Rect Roi
	{
		get
		{
			return _roi;
		}
		set
		{
			_roi = value;
		}
	}

	public RenderingViewModel(string associatedMediaDescriptorName, Size totalSize, IReadOnlyCollection<Interfaces.IRenderingItemViewModel> viewsetItems)
	{
		_viewsetItems = new ObservableCollection<Interfaces.IRenderingItemViewModel>();
		Assertion.NotNullOrWhiteSpace(associatedMediaDescriptorName, () => associatedMediaDescriptorName);
		_associatedMediaDescriptorName = associatedMediaDescriptorName;
		_totalSize = totalSize;
		if (viewsetItems != null)
		{
			// Items are added before the handler is subscribed, so the initial fill does not set
			// IsModified or run HandleNotifyCollectionChanged.
			Items.AddRange((IEnumerable<Interfaces.IRenderingItemViewModel>)viewsetItems);
			Roi = ViewsetDefinitions.FitToRoi(Items.Select((Interfaces.IRenderingItemViewModel item) => item.Frame));
			// The flag still holds its default false here, so this yields a zero offset; fitting
			// on later with the ROI at (10,20) gives each item (-10,-20).
			Vector visualOffset = (IsFitToRoiEnabled ? new Vector(0.0 - Roi.X, 0.0 - Roi.Y) : default(Vector));
			foreach (Interfaces.IRenderingItemViewModel viewsetItem in viewsetItems)
			{
				viewsetItem.Parent = this;
				viewsetItem.VisualOffset = visualOffset;
			}
			// Written to the field directly, so no notification is raised; with null items
			// AdjustedSize stays an empty size.
			_adjustedSize = Roi.Size;
		}
		Items.CollectionChanged += HandleNotifyCollectionChanged;
	}

	/// <summary>
	/// Any add, remove, replace or reset marks the view model modified and recomputes the ROI,
	/// parent and offset for all items, not just the changed ones.
	/// </summary>
	private void HandleNotifyCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		IsModified = true;
		Roi = ViewsetDefinitions.FitToRoi(Items.Select((Interfaces.IRenderingItemViewModel item) => item.Frame));
		Vector visualOffset = (IsFitToRoiEnabled ? new Vector(0.0 - Roi.X, 0.0 - Roi.Y) : default(Vector));
		foreach (Interfaces.IRenderingItemViewModel item in Items)
		{
			item.Parent = this;
			item.VisualOffset = visualOffset;
		}
		// Goes through the property so OnAdjustedSize can re-announce VisualSize when fitting is
		// on.
		AdjustedSize = Roi.Size;
	}

	public string AssociatedMediaDescriptorName
	{
		get
		{
			return _associatedMediaDescriptorName;
		}
		protected set
		{
			Assertion.NotNullOrWhiteSpace(value, () => value);
			// The final action marks the view model modified when the name is changed through this
			// setter.
			base.CompareSetRaiseProperty<string>(ref _associatedMediaDescriptorName, value, (Action)null, (Action)null, (Expression<Func<string>>)(() => AssociatedMediaDescriptorName), (Action)delegate
			{
				IsModified = true;
			}, null);
		}
	}

	public bool IsFitToRoiEnabled
	{
		get
		{
			return _isFitToRoiEnabled;
		}
		set
		{
			base.CompareSetRaiseProperty<bool>(ref _isFitToRoiEnabled, value, (Action)null, (Action)null, (Expression<Func<bool>>)(() => IsFitToRoiEnabled), (Action)OnIsFitToRoiEnabled, null);
		}
	}

	public Size TotalSize
	{
		get
		{
			return _totalSize;
		}
		protected set
		{
			base.CompareSetRaiseProperty<Size>(ref _totalSize, value, (Action)null, (Action)null, (Expression<Func<Size>>)(() => TotalSize), (Action)OnTotalSize, null);
		}
	}

	public Size AdjustedSize
	{
		get
		{
			return _adjustedSize;
		}
		protected set
		{
			base.CompareSetRaiseProperty<Size>(ref _adjustedSize, value, (Action)null, (Action)null, (Expression<Func<Size>>)(() => AdjustedSize), (Action)OnAdjustedSize, null);
		}
	}

	/// <summary>
	/// Computed on each read; its change notifications come from OnIsFitToRoiEnabled, OnTotalSize
	/// and OnAdjustedSize.
	/// </summary>
	public Size VisualSize
	{
		get
		{
			if (IsFitToRoiEnabled)
			{
				return AdjustedSize;
			}
			return TotalSize;
		}
	}

	public IReadOnlyList<Interfaces.IRenderingItemViewModel> ViewsetItems => Items;

	public bool IsModified
	{
		get
		{
			return _isModified;
		}
		set
		{
			base.CompareSetRaiseProperty<bool>(ref _isModified, value, (Expression<Func<bool>>)(() => IsModified));
		}
	}

	/// <summary>
	/// True if the view model itself or any item is modified; it raises no change notification of
	/// its own.
	/// </summary>
	public bool IsViewsetModified
	{
		get
		{
			if (_isModified)
			{
				return true;
			}
			return ViewsetItems.Any((Interfaces.IRenderingItemViewModel item) => item.IsModified);
		}
	}

	public bool IsIconRendering
	{
		get
		{
			return _isIconRendering;
		}
		set
		{
			base.CompareSetRaiseProperty<bool>(ref _isIconRendering, value, (Expression<Func<bool>>)(() => IsIconRendering));
		}
	}

	public bool IsPreviewRendering
	{
		get
		{
			return _isPreviewRendering;
		}
		set
		{
			base.CompareSetRaiseProperty<bool>(ref _isPreviewRendering, value, (Expression<Func<bool>>)(() => IsPreviewRendering));
		}
	}

	public bool IsDeleted
	{
		get
		{
			return _isDeleted;
		}
		set
		{
			base.CompareSetRaiseProperty<bool>(ref _isDeleted, value, "IsDeleted");
		}
	}

	public bool IsHidden
	{
		get
		{
			return _isHidden;
		}
		set
		{
			base.CompareSetRaiseProperty<bool>(ref _isHidden, value, "IsHidden");
		}
	}

	/// <summary>
	/// Clears every item's flag and then its own, so IsViewsetModified reads false afterwards.
	/// </summary>
	public void ResetModifiedFlags()
	{
		foreach (Interfaces.IRenderingItemViewModel item in Items)
		{
			item.IsModified = false;
		}
		IsModified = false;
	}

	/// <summary>
	/// Renumbers items 1..n in ascending ZIndex order; z values 5, 2, 9 become 2, 1, 3, and because
	/// OrderBy is stable, equal values keep their collection order.
	/// </summary>
	public virtual void RearrangeZIndices()
	{
		int zIndex = 0;
		foreach (Interfaces.IRenderingItemViewModel item in ViewsetItems.OrderBy((Interfaces.IRenderingItemViewModel item) => item.ZIndex))
		{
			Interfaces.IRenderingItemViewModel rearrangedItem = item;
			int nextZIndex = zIndex + 1;
			zIndex = nextZIndex;
			rearrangedItem.ZIndex = nextZIndex;
		}
	}

	/// <summary>
	/// StartMove, Move and StopMove do nothing here and are virtual for subclasses that support
	/// dragging items.
	/// </summary>
	public virtual void StartMove(ListBoxItem listBoxItem, Interfaces.IRenderingItemViewModel viewsetItem, object data)
	{
	}

	public virtual void Move(ListBoxItem listBoxItem, Interfaces.IRenderingItemViewModel viewsetItem, object data)
	{
	}

	public virtual void StopMove(ListBoxItem listBoxItem, Interfaces.IRenderingItemViewModel viewsetItem, object data)
	{
	}

	/// <summary>
	/// Recomputes the offsets from the current Roi when the flag toggles.
	/// </summary>
	private void OnIsFitToRoiEnabled()
	{
		Vector visualOffset = (IsFitToRoiEnabled ? new Vector(0.0 - Roi.X, 0.0 - Roi.Y) : default(Vector));
		foreach (Interfaces.IRenderingItemViewModel viewsetItem in ViewsetItems)
		{
			viewsetItem.VisualOffset = visualOffset;
		}
		// If both sizes are equal, VisualSize keeps its value, so no event is needed.
		if (TotalSize != AdjustedSize)
		{
			base.RaisePropertyChanged<Size>((Expression<Func<Size>>)(() => VisualSize));
		}
	}

	/// <summary>
	/// VisualSize only reflects TotalSize when fitting is off, so it is raised only then.
	/// </summary>
	private void OnTotalSize()
	{
		IsModified = true;
		if (!IsFitToRoiEnabled)
		{
			base.RaisePropertyChanged<Size>((Expression<Func<Size>>)(() => VisualSize));
		}
	}

	/// <summary>
	/// VisualSize only reflects AdjustedSize when fitting is on.
	/// </summary>
	private void OnAdjustedSize()
	{
		if (IsFitToRoiEnabled)
		{
			base.RaisePropertyChanged<Size>((Expression<Func<Size>>)(() => VisualSize));
		}
	}
}
